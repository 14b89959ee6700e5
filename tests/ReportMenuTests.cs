/*
 * Runs the reporting library against the company database: group names, reading the menu, the
 * in-memory collection, and adding, deleting, modifying and moving entries. Each test first clears
 * its own application code with Clear, so leftovers from earlier runs cannot change the result. It
 * then writes entries with Add and compares the Menu string with the expected layout. Tests that
 * put a session into the shared working set remove it in a finally block, so the tests after them
 * go back to the default session.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Sage.AOF;
using Sage.Business.AOF;
using Sage.Business.Reporting;
using Sage.Business.Security;
using Sage.Data.CRE;
using Xunit;
using UpdateType = Sage.Business.Reporting.ReportDatabaseHelper.UpdateType;

namespace Sage.Business.Reporting.Tests
{
    /// <summary>
    /// The library's work against the company database; each test keeps to its own
    /// application code. One class, so the tests run one after another and share the working set
    /// safely.
    /// </summary>
    public class ReportMenuTests
    {
        private readonly SQLReportInfoProvider _provider = new SQLReportInfoProvider();

        #region helpers

        /// <summary>
        /// Empties the application's menu, left over from an earlier run, and returns its code.
        /// </summary>
        private static string Clear(string app)
        {
            // GetSession falls back to a default company session when the working set holds none,
            // as the last test checks.
            IEntityService service = EntityServiceFactory.Create(ReportDatabaseHelper.GetSession());
            Hashtable param = new Hashtable();
            param["@Application"] = app;
            // Reads only the rows whose Application column equals the code, then deletes them all
            // and writes them back in one update.
            DataSet set = service.GetEntity("ReportMenu", "SelectByApplication", param);
            foreach (DataRow row in set.Tables[0].Rows)
            {
                row.Delete();
            }
            service.UpdateEntity(set);
            // Returning the code lets a call nest Clear inside Add, as
            // ReadsOnlyTheApplicationsEntries does.
            return app;
        }

        private void Add(string app, string group, params string[] names)
        {
            foreach (string name in names)
            {
                DataRow row = _provider.GetReportElementsInDataTable(app).NewRow();
                ReportMenuDB.SetApplication(row, app);
                ReportMenuDB.SetGroupPath(row, group);
                ReportMenuDB.SetName(row, name);
                // Names are added in the given order, so with Add(app, "G", "A", "B") A gets order
                // 0 and B gets order 1.
                ReportMenuDB.SetFilePath(row, name + ".rpt");
                ReportDatabaseHelper.AddDeleteReportMenuRow(row, UpdateType.Add);
            }
        }

        private DataRow Row(string app, string name)
        {
            // Names are unique within each test's application, so the first match is the entry
            // wanted.
            return _provider.GetReportElementsInDataTable(app).Select(string.Format(System.Globalization.CultureInfo.CurrentCulture, "Name='{0}'", name))[0];
        }

        /// <summary>
        /// The application's entries as "group order name file", sorted by group and order.
        /// </summary>
        private string Menu(string app)
        {
            List<string> entries = new List<string>();
            foreach (DataRow row in _provider.GetReportElementsInDataTable(app).Select("", "GroupPath, GroupOrder"))
            {
                // One entry prints as "G 0 A A.rpt": group, order, name, file.
                entries.Add(string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} {1} {2} {3}", ReportMenuDB.GetGroupPath(row), ReportMenuDB.GetGroupOrder(row), ReportMenuDB.GetName(row), ReportMenuDB.GetFilePath(row)));
            }
            return string.Join(", ", entries);
        }

        private static Activity FindActivity(string activityId)
        {
            ActivityServices activities = new ActivityServices();
            activities.EntityService = EntityServiceFactory.Create(ReportDatabaseHelper.GetSession());
            activities.GetActivityById(activityId);
            // GetActivityById leaves CachedActivity null when no activity has that name, so a
            // deleted activity gives null.
            return activities.CachedActivity;
        }

        #endregion

        #region tests

        [Fact]
        public void GroupNamesRunFromOneToTen()
        {
            List<string> names = new ReportAccessor().GetReportGroupNames("AR");

            Assert.Equal(new string[] { "AR1", "AR2", "AR3", "AR4", "AR5", "AR6", "AR7", "AR8", "AR9", "AR10" }, names);
        }

        [Fact]
        public void ReadsOnlyTheApplicationsEntries()
        {
            string app = Clear("TR");
            // TR2 gets an entry named Other; reading TR must leave it out, so one row is expected.
            Add(Clear("TR2"), "G", "Other");
            Add(app, "G", "A");
            DataRow row = Row(app, "A");

            IReportElementInfoCollection menu = _provider.GetReportElements(app);

            Assert.Equal(1, menu.Count());
            Assert.Equal(1, _provider.GetReportElementsInDataTable(app).Rows.Count);
            // The collection's ID is the menu id as text, SubMenu is the group path and Title is
            // the name.
            Assert.Equal(ReportMenuDB.GetReportMenuId(row).ToString(), menu[0].ID);
            Assert.Equal("A.rpt", menu[0].FilePath);
            Assert.Equal("G", menu[0].SubMenu);
            Assert.Equal("A", menu[0].Title);
            Assert.Equal(ReportMenuDB.GetActivityId(row), menu[0].ActivityId);
        }

        [Fact]
        public void FailedReadIsLoggedAndGivesAnEmptyMenu()
        {
            CRESession unreachable = new CRESession();
            unreachable.Company = "NoSuchCompany";
            // Building the connection string opens nothing, so the failure only comes at the first
            // read.
            Sage.Data.CRE.Connect.ConnectionProvider.EstablishCompanyConnections(unreachable);
            new WorkingSet().SetValue(Constants.Session, unreachable, WorkingSetScope.Application);
            TextWriter error = Console.Error;
            StringWriter log = new StringWriter();
            // The error log is written to standard error, so redirecting it captures the logged
            // message.
            Console.SetError(log);
            try
            {
                Assert.Equal(0, _provider.GetReportElements("TR").Count());
                Assert.Contains("SQLReportInfoProvider", log.ToString());
            }
            finally
            {
                Console.SetError(error);
                // Setting null removes the key, so later tests go back to the default session.
                new WorkingSet().SetValue(Constants.Session, null, WorkingSetScope.Application);
            }
        }

        [Fact]
        public void HasReportElementsOnlyWithRows()
        {
            string app = Clear("TH");
            // After Clear the code has no rows, so the answer is false until one is added.
            Assert.False(_provider.HasReportElements(app));

            Add(app, "G", "A");

            Assert.True(_provider.HasReportElements(app));
        }

        [Fact]
        public void CollectionDropsNullsAndFindsByActivityAndGroup()
        {
            // Built in memory; no database is involved.
            SQLReportInfo a = new SQLReportInfo("1", "a.rpt", "G1", "A", "act1");
            SQLReportInfo b = new SQLReportInfo("2", "b.rpt", "G2", "B", "act2");
            SQLReportInfoCollection menu = new SQLReportInfoCollection();
            menu.Add(null);
            menu.Add(a);
            menu.Add(b);

            // The null entry is dropped, so b sits at index 1, not 2.
            Assert.Equal(2, menu.Count());
            Assert.Same(b, menu[1]);
            Assert.Same(b, menu.Find("act2"));
            Assert.Null(menu.Find("act3"));
            IReportElementInfoCollection group = menu.GetElementsByCategory("G1");
            Assert.Equal(1, group.Count());
            Assert.Same(a, group[0]);
        }

        [Fact]
        public void AddSavesAtTheEndOfTheGroupWithANewActivity()
        {
            string app = Clear("TA");

            Add(app, "G", "A", "B");

            Assert.Equal("G 0 A A.rpt, G 1 B B.rpt", Menu(app));
            string activityId = ReportMenuDB.GetActivityId(Row(app, "B"));
            // The new activity is named by a Guid, and its description joins the group and name:
            // "Report G\B".
            Assert.True(Guid.TryParse(activityId, out Guid unused));
            Assert.Equal("Report G\\B", FindActivity(activityId).Description);
        }

        [Fact]
        public void DeleteRemovesTheRowAndItsActivityAndClosesTheGap()
        {
            string app = Clear("TD");
            Add(app, "G", "A", "B", "C");
            DataRow row = Row(app, "A");

            // Deleting A at order 0 shifts B and C from 1 and 2 up to 0 and 1.
            ReportDatabaseHelper.AddDeleteReportMenuRow(row, UpdateType.Delete);

            Assert.Equal("G 0 B B.rpt, G 1 C C.rpt", Menu(app));
            // The row was fetched before the delete, so its activity id can still be read to check
            // that the activity is gone.
            Assert.Null(FindActivity(ReportMenuDB.GetActivityId(row)));
        }

        [Fact]
        public void RowNoLongerInTheDatabaseGivesADataExceptionAndChangesNothing()
        {
            string app = Clear("TE");
            Add(app, "G", "A", "B");
            DataRow gone = Row(app, "A");
            ReportDatabaseHelper.AddDeleteReportMenuRow(gone, UpdateType.Delete);
            // Changing the stale row's group must not let any of the three calls write it
            // somewhere else.
            ReportMenuDB.SetGroupPath(gone, "H");

            Assert.Throws<DataException>(() => ReportDatabaseHelper.AddDeleteReportMenuRow(gone, UpdateType.Delete));
            Assert.Throws<DataException>(() => ReportDatabaseHelper.UpdateReportMenuRow(gone, UpdateType.Modify));
            Assert.Throws<DataException>(() => ReportDatabaseHelper.UpdateReportMenuRow(gone, UpdateType.Move));
            // B moved from 1 to 0 when A was first deleted, and each failed call left it there.
            Assert.Equal("G 0 B B.rpt", Menu(app));
        }

        [Fact]
        public void ModifySavesNameAndFileAndMovesToTheEndOfANewGroup()
        {
            string app = Clear("TM");
            Add(app, "G1", "A", "B", "C");
            Add(app, "G2", "D");
            DataRow row = Row(app, "A");
            ReportMenuDB.SetName(row, "A2");
            ReportMenuDB.SetFilePath(row, "a2.rpt");
            ReportMenuDB.SetGroupPath(row, "G2");

            ReportDatabaseHelper.UpdateReportMenuRow(row, UpdateType.Modify);

            // A leaves G1, so B and C close the gap at 0 and 1; A lands after D at order 1 in G2.
            Assert.Equal("G1 0 B B.rpt, G1 1 C C.rpt, G2 0 D D.rpt, G2 1 A2 a2.rpt", Menu(app));
        }

        [Fact]
        public void MovePlacesTheEntryAtTheWantedOrder()
        {
            string app = Clear("TV");
            Add(app, "G1", "A", "B", "C", "D");
            Add(app, "G2", "E");
            DataRow row = Row(app, "D");
            // Moving D from 3 to 1 pushes B and C down to 2 and 3.
            ReportMenuDB.SetGroupOrder(row, 1);

            ReportDatabaseHelper.UpdateReportMenuRow(row, UpdateType.Move);

            Assert.Equal("G1 0 A A.rpt, G1 1 D D.rpt, G1 2 B B.rpt, G1 3 C C.rpt, G2 0 E E.rpt", Menu(app));
            row = Row(app, "A");
            // A moves to order 0 of G2: D, B and C close up to 0 to 2 in G1, and E is pushed to 1.
            ReportMenuDB.SetGroupPath(row, "G2");
            ReportMenuDB.SetGroupOrder(row, 0);

            ReportDatabaseHelper.UpdateReportMenuRow(row, UpdateType.Move);

            Assert.Equal("G1 0 D D.rpt, G1 1 B B.rpt, G1 2 C C.rpt, G2 0 A A.rpt, G2 1 E E.rpt", Menu(app));
            row = Row(app, "D");
            // D moves down within its own group from 0 to 2, so B and C shift up to 0 and 1.
            ReportMenuDB.SetGroupOrder(row, 2);

            ReportDatabaseHelper.UpdateReportMenuRow(row, UpdateType.Move);

            Assert.Equal("G1 0 B B.rpt, G1 1 C C.rpt, G1 2 D D.rpt, G2 0 A A.rpt, G2 1 E E.rpt", Menu(app));
        }

        [Fact]
        public void SessionComesFromTheWorkingSetElseMyCompany()
        {
            CRESession session = ReportDatabaseHelper.GetSession();
            Assert.Equal("MyCompany", session.Company);
            // With no parameters the read has no condition and returns every menu row; this needs
            // the default company's database to be reachable.
            Assert.NotNull(EntityServiceFactory.Create(session).GetEntity("ReportMenu", "SelectByApplication", new Hashtable()));

            new WorkingSet().SetValue(Constants.Session, session, WorkingSetScope.Application);
            try
            {
                // The stored session object itself comes back, not a new one.
                Assert.Same(session, ReportDatabaseHelper.GetSession());
            }
            finally
            {
                new WorkingSet().SetValue(Constants.Session, null, WorkingSetScope.Application);
            }
        }

        #endregion
    }
}
