/*
 * Writes report menu rows back to the database through an entity service, each change inside one
 * transaction. AddDeleteReportMenuRow loads the rows of one application and group path, then
 * either appends a row with a newly created activity or removes a row, closes the gap in group
 * order and deletes its activity. UpdateReportMenuRow loads every row of the application,
 * renumbers group orders for a modify or move, copies the caller's values onto the stored row and
 * saves. On failure, an open transaction is rolled back and the exception is rethrown. GetSession
 * supplies the database session that every method here uses.
 */
using System;
using System.Collections;
using System.Data;
using Sage.AOF;
using Sage.Data.CRE;
using Sage.Data.CRE.Connect;
using Sage.Business.AOF;
using Sage.Business.Security;

namespace Sage.Business.Reporting
{
    public class ReportDatabaseHelper
    {
        /// <summary>
        /// Adds or deletes a row of report data.  When adding, inserts a new activity record and
        /// sets the report data to use that activity.  Updates the database.
        /// </summary>
        public static void AddDeleteReportMenuRow(DataRow row, UpdateType type)
        {
            CRESession session = ReportDatabaseHelper.GetSession();
            IEntityService service = EntityServiceFactory.Create(session);

            Hashtable param = new Hashtable();
            string app = ReportMenuDB.GetApplication(row);
            string path = ReportMenuDB.GetGroupPath(row);
            param["@Application"] = app;
            param["@GroupPath"] = path;

            // Only rows sharing the target's application and group path are loaded, so the table's
            // row count in AddRowToTable is the size of that group.
            DataSet repSet = service.GetEntity("ReportMenu", "SelectByApplicationGroupPath", param);

            try
            {
                service.BeginTransaction();
                // Only Add and Delete change anything here; Modify or Move begins and commits a
                // transaction with no changes.
                switch (type)
                {
                    case UpdateType.Add:
                        ReportDatabaseHelper.AddRowToTable(repSet, row, service);
                        break;

                    case UpdateType.Delete:
                        ReportDatabaseHelper.DeleteRowFromTable(repSet, row, service);
                        break;
                }
                service.CommitTransaction();
            }
            catch (Exception exc)
            {
                // Rolls back only if the transaction is still open, then passes the exception on
                // to the caller.
                if (service.IsInTransaction)
                {
                    service.RollbackTransaction();
                }
                throw exc;
            }
        }

        /// <summary>
        /// Updates a rows data (in the database)
        /// </summary>
        public static void UpdateReportMenuRow(DataRow row, UpdateType type)
        {
            CRESession session = ReportDatabaseHelper.GetSession();
            IEntityService service = EntityServiceFactory.Create(session);

            Hashtable param = new Hashtable();
            string app = ReportMenuDB.GetApplication(row);            
            param["@Application"] = app;
            // Every row of the application is loaded, because a modify or move can renumber rows
            // in two different groups.
            DataSet repSet = service.GetEntity("ReportMenu", "SelectByApplication", param);

            try
            {
                service.BeginTransaction();

                ReportDatabaseHelper.UpdateRowInTable(repSet, row, service, type);

                // Saves once, after all order shifts and copied values have been applied to the
                // in-memory table.
                service.UpdateEntity(repSet);

                service.CommitTransaction();
            }
            catch (Exception exc)
            {
                if (service.IsInTransaction)
                {
                    service.RollbackTransaction();
                }
                throw exc;
            }
        }

        /// <summary>
        /// Gets a CRESession object -- used to interface with the database
        /// </summary>
        public static CRESession GetSession()
        {
            CRESession session = null;
            WorkingSet working = new WorkingSet();
            // Reuses the session held in the application-scope working set when one is there;
            // otherwise it creates a session for a fixed company name and opens its connections.
            if (working.Contains(Sage.AOF.Constants.Session))
            {
                session = working.GetValue(Sage.AOF.Constants.Session, WorkingSetScope.Application) as CRESession;
            }
            else
            {
                session = new CRESession();
                session.Company = "MyCompany";
                ConnectionProvider.EstablishCompanyConnections(session);
            }
            return session;
        }

        #region private methods

        /// <summary>
        /// Selects the kind of change: AddDeleteReportMenuRow acts on Add and Delete, and
        /// UpdateRowInTable treats Modify and Move differently.
        /// </summary>
        public enum UpdateType
        {
            Add,
            Modify,
            Move,
            Delete
        }

        private static void AddRowToTable(DataSet set, DataRow row, IEntityService service)
        {
            DataTable table = set.Tables[0];

            // add a new activity...
            string description = string.Format(System.Globalization.CultureInfo.CurrentCulture, "Report {0}\\{1}", ReportMenuDB.GetGroupPath(row), ReportMenuDB.GetName(row));
            ActivityServices actServices = new ActivityServices();
            // The activity is named by a new GUID string and saved before the menu row, which then
            // stores that name as its ActivityId.
            string activityId = Guid.NewGuid().ToString();
            actServices.EntityService = service;
            actServices.NewActivity();
            actServices.CachedActivity.ActivityName = activityId;
            actServices.CachedActivity.Description = description;
            actServices.SaveActivity();

            // The table holds only this group, so the count is the next free order: with existing
            // orders 0, 1 and 2 the new row gets 3 and goes last.
            int groupCount = table.Rows.Count;

            // add to the new row
            DataRow newRow = table.NewRow();
            // The copy must come first, because it also copies ActivityId and GroupOrder, which
            // the next two calls then overwrite.
            ReportDatabaseHelper.CopyDataRow(row, newRow);
            ReportMenuDB.SetActivityId(newRow, activityId);
            ReportMenuDB.SetGroupOrder(newRow, groupCount);

            table.Rows.Add(newRow);
            service.UpdateEntity(set);
        }

        private static void UpdateRowInTable(DataSet set, DataRow row, IEntityService service, UpdateType type)
        {
            DataTable table = set.Tables[0];

            DataRow[] matchingRows = table.Select(string.Format(System.Globalization.CultureInfo.CurrentCulture, "ReportMenuId='{0}'", ReportMenuDB.GetReportMenuId(row)));
            // A row that can no longer be found by its id aborts the update with a DataException,
            // and the caller rolls back.
            if (matchingRows.Length <= 0)
            {
                throw new DataException(string.Format(System.Globalization.CultureInfo.CurrentCulture, "Report {0} in with group path {1} is no longer in the database.", ReportMenuDB.GetName(row), ReportMenuDB.GetGroupPath(row)));
            }
            DataRow origRow = matchingRows[0];

            string oldPath = ReportMenuDB.GetGroupPath(origRow);
            int oldOrder = ReportMenuDB.GetGroupOrder(origRow);
            string newPath = ReportMenuDB.GetGroupPath(row);

            // Closing the old gap first matters: the original row still holds its old order, so it
            // is not shifted along with the rest of its former group.
            if (type == UpdateType.Move || oldPath != newPath)
            {
                AdjustGroupOrder(table, oldPath, (oldOrder + 1), -1);
            }

            switch (type)
            {
                case UpdateType.Modify:
                    if (oldPath != newPath)
                    {
                        // The stored row still carries its old path, so it is not counted here: if
                        // the new group holds orders 0 and 1, the row is given order 2 and lands
                        // at the end. The order is written into the caller's row, and CopyDataRow
                        // carries it over.
                        int newOrder = GetRowCountOnGroupPath(table, newPath);
                        ReportMenuDB.SetGroupOrder(row, newOrder);
                    }
                    break;

                case UpdateType.Move:
                    // Opens a gap at the requested order in the target group. For example, in a
                    // group with orders 0 to 3, moving the row at 3 to 0 first closes nothing,
                    // then shifts 0, 1, 2 and the row itself to 1 through 4, and the final copy
                    // sets the row back to 0.
                    AdjustGroupOrder(table, newPath, ReportMenuDB.GetGroupOrder(row), 1);
                    break;
            }

            // The original row takes the new path and order last, over any shift above.
            ReportDatabaseHelper.CopyDataRow(row, origRow);
        }

        /// <summary>
        /// Counts the current rows whose GroupPath matches exactly, with quotes escaped so the
        /// filter string stays valid.
        /// </summary>
        private static int GetRowCountOnGroupPath(DataTable table, string groupPath)
        {
            DataRow[] rows = table.Select(string.Format(System.Globalization.CultureInfo.CurrentCulture, "GroupPath='{0}'", EscapeFilterValue(groupPath)));
            return rows.Length;
        }

        private static void DeleteRowFromTable(DataSet set, DataRow row, IEntityService service)
        {
            DataTable table = set.Tables[0];

            DataRow[] matchingRows = table.Select(string.Format(System.Globalization.CultureInfo.CurrentCulture, "ReportMenuId='{0}'", ReportMenuDB.GetReportMenuId(row)));
            // The group used for renumbering comes from the caller's row, not from the stored one.
            string group = ReportMenuDB.GetGroupPath(row);
            if (matchingRows.Length <= 0)
            {
                throw new DataException(string.Format(System.Globalization.CultureInfo.CurrentCulture, "Report {0} in with group path {1} is no longer in the database.", ReportMenuDB.GetName(row), group));
            }
            DataRow origRow = matchingRows[0];
            string activityId = ReportMenuDB.GetActivityId(origRow);
            int groupOrder = ReportMenuDB.GetGroupOrder(origRow);

            // Delete only marks the row, and Select called without a row state returns current
            // rows, so AdjustGroupOrder below skips the removed row.
            origRow.Delete();

            // Closes the gap: deleting order 1 from orders 0 to 3 turns 2 into 1 and 3 into 2.
            ReportDatabaseHelper.AdjustGroupOrder(table, group, groupOrder, -1);
            service.UpdateEntity(set);

            // The activity is removed after the rows are saved, using the id read before the row
            // was marked deleted.
            ActivityServices actServices = new ActivityServices();
            actServices.EntityService = service;
            actServices.GetActivityById(activityId);
            actServices.DeleteActivity();
        }

        private static void AdjustGroupOrder(DataTable table, string groupPath, int startOrder, int changeValue)
        {
            // Every row in the group whose order is at or above startOrder moves by changeValue,
            // which is -1 to close a gap and 1 to open one.
            DataRow[] groupRows = table.Select(string.Format(System.Globalization.CultureInfo.CurrentCulture, "GroupPath='{0}'", EscapeFilterValue(groupPath)));
            foreach (DataRow groupRow in groupRows)
            {
                int groupOrder = ReportMenuDB.GetGroupOrder(groupRow);
                if (groupOrder >= startOrder)
                {
                    ReportMenuDB.SetGroupOrder(groupRow, groupOrder + changeValue);
                }
            }
        }

        private static string EscapeFilterValue(string value)
        {
            // Doubles single quotes so a value can sit inside a quoted DataTable filter, so a'b
            // becomes a''b. A null value stays null.
            return value == null ? null : value.Replace("'", "''");
        }

        public static void CopyDataRow(DataRow row, DataRow newRow)
        {
            // Copies the six editable columns but not ReportMenuId, so the target keeps its own
            // id. Nothing is copied when the source is null or its Name is DBNull.
            if (row != null && !(row["Name"] is System.DBNull))
            {                
                newRow["Application"] = row["Application"];
                newRow["ActivityId"] = row["ActivityId"];
                newRow["Name"] = row["Name"];
                newRow["GroupPath"] = row["GroupPath"];
                newRow["FilePath"] = row["FilePath"];
                newRow["GroupOrder"] = row["GroupOrder"];
           }
        }

        #endregion
    }
}
