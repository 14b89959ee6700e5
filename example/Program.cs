/*
 * Builds a small report menu for one application code, reads it back, then moves, modifies and
 * deletes its entries, printing the whole menu after each write. Main first puts a company session
 * in the application-wide working set, where ReportDatabaseHelper.GetSession finds it, as the last
 * test shows. Each later step depends on the earlier ones, because Find looks entries up by the
 * names that Add and Modify gave them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Sage.AOF;
using Sage.Business.Reporting;
using Sage.Data.CRE;
using Sage.Data.CRE.Connect;
using UpdateType = Sage.Business.Reporting.ReportDatabaseHelper.UpdateType;

namespace Sage.Business.Reporting.Example
{
    /// <summary>
    /// Does the host application's part: builds a small report menu, reads it, moves, modifies
    /// and deletes its entries, and prints the menu after each step.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Application code that scopes every read and write here; the menu of any other code is
        /// not touched.
        /// </summary>
        private const string App = "EX";
        private static readonly SQLReportInfoProvider Provider = new SQLReportInfoProvider();

        public static void Main()
        {
            // The host opens the company session and keeps it in the working set.
            CRESession session = new CRESession();
            session.Company = "MyCompany";
            ConnectionProvider.EstablishCompanyConnections(session);
            // The later library calls find the session here rather than receiving it as an
            // argument, so this must run before any of them.
            new WorkingSet().SetValue(Constants.Session, session, WorkingSetScope.Application);

            // For "AR" the tests expect AR1 to AR10, so here groups[0] is EX1 and groups[1] is
            // EX2.
            List<string> groups = new ReportAccessor().GetReportGroupNames(App);
            // Each Add puts its entry at the end of its group: Aging gets order 0 and Statements
            // order 1 in EX1, and Customers gets order 0 in EX2.
            Add(groups[0], "Aging", "aging.rpt");
            Add(groups[0], "Statements", "statements.rpt");
            Add(groups[1], "Customers", "customers.rpt");
            Print("Added three entries");

            IReportElementInfoCollection menu = Provider.GetReportElements(App);
            // Only the first two groups received entries, so only those are printed.
            foreach (string group in groups.GetRange(0, 2))
            {
                Console.WriteLine("Menu group {0}:", group);
                IReportElementInfoCollection entries = menu.GetElementsByCategory(group);
                for (int i = 0; i < entries.Count(); i++)
                {
                    Console.WriteLine("  {0} ({1})", entries[i].Title, entries[i].FilePath);
                }
            }
            // Each Add creates a new activity id, so looking up the third entry's id gives that
            // same entry back.
            Console.WriteLine("Found by activity {0}: {1}", menu[2].ActivityId, menu.Find(menu[2].ActivityId).Title);

            DataRow row = Find("Statements");
            // Moving Statements from order 1 to 0 pushes Aging down to 1.
            ReportMenuDB.SetGroupOrder(row, 0);
            ReportDatabaseHelper.UpdateReportMenuRow(row, UpdateType.Move);
            Print("Moved Statements to the top of " + groups[0]);

            row = Find("Aging");
            ReportMenuDB.SetName(row, "Aging detail");
            ReportMenuDB.SetFilePath(row, "aging-detail.rpt");
            ReportMenuDB.SetGroupPath(row, groups[1]);
            // Modify saves the new name, file and group and places the row at the end of EX2,
            // after Customers at 0. Statements stays at order 0 in EX1.
            ReportDatabaseHelper.UpdateReportMenuRow(row, UpdateType.Modify);
            Print("Modified Aging into Aging detail in " + groups[1]);

            foreach (string name in new string[] { "Statements", "Aging detail", "Customers" })
            {
                // Find re-reads the table each time, so every lookup sees the rows left by the
                // deletes before it.
                ReportDatabaseHelper.AddDeleteReportMenuRow(Find(name), UpdateType.Delete);
            }
            Print("Deleted the entries");
        }

        private static void Add(string group, string name, string file)
        {
            // NewRow only gives a row with the table's columns; the row joins neither the table
            // nor the database until the helper writes it.
            DataRow row = Provider.GetReportElementsInDataTable(App).NewRow();
            ReportMenuDB.SetApplication(row, App);
            ReportMenuDB.SetGroupPath(row, group);
            ReportMenuDB.SetName(row, name);
            ReportMenuDB.SetFilePath(row, file);
            ReportDatabaseHelper.AddDeleteReportMenuRow(row, UpdateType.Add);
        }

        private static DataRow Find(string name)
        {
            // Takes the first row with that name; with no match, indexing the empty array throws
            // IndexOutOfRangeException.
            return Provider.GetReportElementsInDataTable(App).Select(string.Format(System.Globalization.CultureInfo.CurrentCulture, "Name='{0}'", name))[0];
        }

        private static void Print(string step)
        {
            Console.WriteLine("{0}:", step);
            // The empty filter keeps every row, and the sort lists each group's entries in their
            // order.
            foreach (DataRow row in Provider.GetReportElementsInDataTable(App).Select("", "GroupPath, GroupOrder"))
            {
                Console.WriteLine("  {0} {1} {2} {3}", ReportMenuDB.GetGroupPath(row), ReportMenuDB.GetGroupOrder(row), ReportMenuDB.GetName(row), ReportMenuDB.GetFilePath(row));
            }
        }
    }
}
