/*
 * Describes one report menu entry: its submenu, title, identifier, file path and activity id, each
 * of which can be read and written.
 */
namespace Sage.Business.Reporting
{
    public interface IReportElementInfo
    {
        string SubMenu
        {
            get;
            set;
        }

        string Title
        {
            get;
            set;
        }

        string ID
        {
            get;
            set;
        }

        string FilePath
        {
            get;
            set;
        }

        string ActivityId
        {
            get;
            set;
        }
    }
}
