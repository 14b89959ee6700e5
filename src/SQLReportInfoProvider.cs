/*
 * Lists one application's report menu entries by querying the ReportMenu rows through an entity
 * service and turning each row into a SQLReportInfo. GetReportElementsInDataTable runs the query,
 * and GetReportElements converts the rows and logs any failure instead of throwing.
 * HasReportElements runs the same query again and checks whether it returned any rows.
 */
using System;
using System.Collections;
using System.Data;
using System.Diagnostics;
using Sage.Data.CRE;
using Sage.Data.CRE.Connect;
using Sage.Business.AOF;
using Sage.Diagnostics;

namespace Sage.Business.Reporting
{
    public class SQLReportInfoProvider : IReportInfoProvider
    {
        #region IReportInfoProvider Members

        public IReportElementInfoCollection GetReportElements(string app)
        {
            IReportElementInfoCollection infoList = new SQLReportInfoCollection();

            try
            {
                // If an exception is thrown here or in the loop, the entries added so far are kept
                // and the method still returns normally.
                DataTable menuTable = GetReportElementsInDataTable(app);
                IReportElementInfo info = null;

                foreach (DataRow row in menuTable.Rows)
                {
                    string path = ReportMenuDB.GetFilePath(row);
                    string groupPath = ReportMenuDB.GetGroupPath(row);
                    string name = ReportMenuDB.GetName(row);
                    string actId = ReportMenuDB.GetActivityId(row);
                    // The numeric id is turned into text for the entry's ID, and a null id becomes
                    // "-1".
                    string menuId = ReportMenuDB.GetReportMenuId(row).ToString();

                    info = new SQLReportInfo(menuId, path, groupPath, name, actId);
                    infoList.Add(info);
                }
            }
            catch (Exception exc)
            {
                // Only the stack trace is written to the event log, not the exception message.
                string output = string.Format(System.Globalization.CultureInfo.CurrentCulture, "Failed to build the report menu list due to exception:{0}", exc.StackTrace);

                EventLogger.WriteMessage("SQLReportInfoProvider", output, MessageType.Error);
            }

            return infoList;
        }

        /// <summary>
        /// Reads the report menu rows of an application from the database
        /// </summary>
        public DataTable GetReportElementsInDataTable(string app)
        {
            IEntityService service = EntityServiceFactory.Create(ReportDatabaseHelper.GetSession());
            Hashtable param = new Hashtable();
            param.Add("@Application", app);
            // Uses the same session source and query as UpdateReportMenuRow, and takes the first
            // table of the result.
            DataSet set = service.GetEntity("ReportMenu", "SelectByApplication", param);

            return set.Tables[0];
        }
        #endregion

        #region IReportInfoProvider Members

        public bool HasReportElements(string app)
        {
            // Each call runs the full query, so checking first and then listing hits the database
            // twice.
            return GetReportElementsInDataTable(app).Rows.Count > 0;
        }

        #endregion

    }
}
