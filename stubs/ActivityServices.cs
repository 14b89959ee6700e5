// Stand-in for the host framework's Sage.Business.Security namespace: the permission activities,
// kept in the Activity table through the entity service that the caller gives, so that they
// share its transaction.
using System.Collections;
using System.Data;
using Sage.Business.AOF;

namespace Sage.Business.Security
{
    /// <summary>
    /// A permission activity; its name is the id by which it is found again.
    /// </summary>
    public class Activity
    {
        public string ActivityName
        {
            get;
            set;
        }

        public string Description
        {
            get;
            set;
        }
    }

    public class ActivityServices
    {
        public IEntityService EntityService
        {
            get;
            set;
        }

        public Activity CachedActivity
        {
            get;
            private set;
        }

        public void NewActivity()
        {
            CachedActivity = new Activity();
        }

        public void GetActivityById(string activityId)
        {
            DataTable table = Select(activityId).Tables[0];
            CachedActivity = null;
            if (table.Rows.Count > 0)
            {
                DataRow row = table.Rows[0];
                CachedActivity = new Activity();
                CachedActivity.ActivityName = (string)row["ActivityName"];
                CachedActivity.Description = row["Description"] as string;
            }
        }

        /// <summary>
        /// Inserts the cached activity, or updates the one that has its name.
        /// </summary>
        public void SaveActivity()
        {
            DataSet set = Select(CachedActivity.ActivityName);
            DataTable table = set.Tables[0];
            DataRow row = table.Rows.Count > 0 ? table.Rows[0] : table.Rows.Add();
            row["ActivityName"] = CachedActivity.ActivityName;
            row["Description"] = CachedActivity.Description;
            EntityService.UpdateEntity(set);
        }

        public void DeleteActivity()
        {
            DataSet set = Select(CachedActivity.ActivityName);
            foreach (DataRow row in set.Tables[0].Rows)
            {
                row.Delete();
            }
            EntityService.UpdateEntity(set);
        }

        private DataSet Select(string activityName)
        {
            Hashtable param = new Hashtable();
            param["@ActivityName"] = activityName;
            return EntityService.GetEntity("Activity", "SelectByName", param);
        }
    }
}
