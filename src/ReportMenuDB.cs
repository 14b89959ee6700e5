/*
 * Reads and writes the report menu columns of a DataRow by column name, so the helper and provider
 * code never index those columns directly. The getters return trimmed strings, map a missing group
 * order to UNDEFINED and unbox the numeric columns. The setters store values exactly as given.
 */
using System;

using System.Data;


namespace Sage.Business.Reporting
{
    public class ReportMenuDB
    {
        /// <summary>
        /// Both values are negative, so neither can equal a group order assigned by
        /// ReportDatabaseHelper, which counts up from zero.
        /// </summary>
        public const int NEW_REPORT = -2;
        public const int UNDEFINED = -1;

        #region get values


        public static int GetGroupOrder(DataRow row)
        {
            // A null or DBNull order becomes UNDEFINED (-1). Any other value is unboxed, so the
            // column must hold an Int32, because unboxing a boxed Int64 to int throws
            // InvalidCastException.
            object val = row["GroupOrder"];
            if (val == null || val is System.DBNull)
            {
                return ReportMenuDB.UNDEFINED;
            }
            else
            {
                return (int)val;
            }
        }

        public static string GetActivityId(DataRow row)
        {
            // Returns the string form of the stored value, trimmed of surrounding whitespace; the
            // other string getters below work the same way on their own columns.
            object val = row["ActivityId"];
            if (val == null && val is System.DBNull)
            {
                return null;
            }
            else
            {
                return val.ToString().Trim();
            }
        }

        public static long GetReportMenuId(DataRow row)
        {
            // A null value gives UNDEFINED (-1). Otherwise the value is unboxed as long, so the
            // column must hold an Int64.
            object val = row["ReportMenuId"];
            if (val == null)
            {
                return ReportMenuDB.UNDEFINED;
            }
            return (long)val;
        }

        public static string GetApplication(DataRow row)
        {
            object val = row["Application"];
            if (val == null && val is System.DBNull)
            {
                return null;
            }
            else
            {
                return val.ToString().Trim();
            }
        }

        public static string GetName(DataRow row)
        {
            object val = row["Name"];
            if (val == null && val is System.DBNull)
            {
                return null;
            }
            else
            {
                return val.ToString().Trim();
            }
        }

        public static string GetGroupPath(DataRow row)
        {
            object val = row["GroupPath"];
            if (val == null && val is System.DBNull)
            {
                return null;
            }
            else
            {
                return val.ToString().Trim();
            }
        }

        public static string GetFilePath(DataRow row)
        {
            object val = row["FilePath"];
            if (val == null && val is System.DBNull)
            {
                return null;
            }
            else
            {
                return val.ToString().Trim();
            }
        }

        #endregion

        #region set values

        /// <summary>
        /// Each setter writes the value straight into its column without trimming. SetGroupOrder
        /// stores a boxed int, which matches what GetGroupOrder unboxes.
        /// </summary>
        public static void SetFilePath(DataRow row, string value)
        {
            row["FilePath"] = value;
        }

        public static void SetGroupPath(DataRow row, string value)
        {
            row["GroupPath"] = value;
        }

        public static void SetName(DataRow row, string value)
        {
            row["Name"] = value;
        }

        public static void SetApplication(DataRow row, string value)
        {
            row["Application"] = value;
        }

        public static void SetActivityId(DataRow row, string value)
        {
            row["ActivityId"] = value;
        }

        public static void SetReportMenuId(DataRow row, long value)
        {
            row["ReportMenuId"] = value;
        }

        public static void SetGroupOrder(DataRow row, int value)
        {
            row["GroupOrder"] = value;
        }



        #endregion

    }
}
