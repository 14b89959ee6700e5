/*
 * Holds one report menu entry as plain fields behind the IReportElementInfo properties, with no
 * database access of its own. SQLReportInfoProvider creates one for each menu row, and
 * SQLReportInfoCollection stores and searches them. Each property simply returns or replaces its
 * backing field.
 */
using Sage.Data.CRE;
using Sage.Data.CRE.Connect;
using Sage.Business.AOF;

namespace Sage.Business.Reporting
{
    public class SQLReportInfo : IReportElementInfo
    {
        private string _subMenu;
        private string _title;
        private string _activityId;
        private string _path;
        private string _id;

        /// <summary>
        /// The argument order is id, file path, submenu, title, activity id. The provider passes a
        /// row's ReportMenuId, FilePath, GroupPath, Name and ActivityId in that order, so the
        /// submenu holds the group path and the title holds the report name.
        /// </summary>
        public SQLReportInfo(string id, string path, string menu, string title, string activityId)
        {
            _id = id;
            _subMenu = menu;
            _path = path;
            _title = title;
            _activityId = activityId;
        }

        #region IReportElementInfo

        public string SubMenu
        {
            get
            {
                return _subMenu;
            }
            set
            {
                _subMenu = value;
            }
        }

        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
            }
        }

        public string ActivityId
        {
            get
            {
                return _activityId;
            }
            set
            {
                _activityId = value;
            }
        }

        /// <summary>
        /// FilePath is backed by _path, the only field whose name differs from its property.
        /// </summary>
        public string FilePath
        {
            get
            {
                return _path;
            }
            set
            {
                _path = value;
            }
        }

        public string ID
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        #endregion

    }
}
