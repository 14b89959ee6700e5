/*
 * Declares a source that lists an application's report entries and says whether any exist.
 */
namespace Sage.Business.Reporting
{
    public interface IReportInfoProvider
    {
        IReportElementInfoCollection GetReportElements( string app );

        bool HasReportElements( string app );

    }
}
