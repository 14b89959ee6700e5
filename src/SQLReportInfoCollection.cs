/*
 * Keeps report entries in a List in the order they were added. Null items are skipped on Add. Find
 * returns the first SQLReportInfo whose ActivityId equals the given id, or null if none does.
 * GetElementsByCategory returns a new collection that holds the same item instances whose SubMenu
 * matches.
 */
using System.Collections.Generic;

namespace Sage.Business.Reporting
{
    public class SQLReportInfoCollection : IReportElementInfoCollection
    {
        private List<IReportElementInfo> _list = new List<IReportElementInfo>();

        #region IReportElementInfoCollection

        public void Add(IReportElementInfo item)
        {
            if (item != null)
            {
                _list.Add(item);
            }
        }

        public IReportElementInfo this[int index]
        {
            // An index outside 0 to Count() - 1 throws ArgumentOutOfRangeException from the list.
            get { return _list[index]; }
        }

        public int Count()
        {
            return _list.Count;
        }

        /// <summary>
        /// Finds the SQLReportInfo by its Activity Id
        /// </summary>
        public IReportElementInfo Find(string activityId)
        {
            foreach (IReportElementInfo info in _list)
            {
                // Items of any other IReportElementInfo type are passed over even if their
                // ActivityId matches.
                SQLReportInfo sqlInfo = info as SQLReportInfo;
                if (sqlInfo != null)
                {
                    // Uses ordinal string equality, so case and whitespace must match, and a null
                    // id matches items whose ActivityId is null.
                    if (sqlInfo.ActivityId == activityId)
                    {
                        return sqlInfo;
                    }
                }
            }
            return null;
        }

        public IReportElementInfoCollection GetElementsByCategory(string category)
        {
            IReportElementInfoCollection infos = new SQLReportInfoCollection();

            foreach (IReportElementInfo info in _list)
            {
                // An exact match against the entry's SubMenu, which the provider fills with the
                // group path.
                if (info.SubMenu == category)
                {
                    infos.Add(info);
                }
            }

            return infos;
        }

        #endregion
    }
}
