/*
 * Declares an indexed, countable collection of report entries that can be searched by activity id
 * and filtered by category into another collection.
 */
namespace Sage.Business.Reporting
{
	public interface IReportElementInfoCollection
    { 
        void Add( IReportElementInfo item );

        IReportElementInfo this[ int index ]
		{
			get;
		}
		
		int Count();

        IReportElementInfo Find(string activityId);

        IReportElementInfoCollection GetElementsByCategory(string category);

	}
}
