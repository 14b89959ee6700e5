/*
 * Builds ten report group names by appending the numbers 1 through 10 to an application
 * abbreviation, so "AB" yields "AB1" through "AB10".
 */
using System.Collections.Generic;

namespace Sage.Business.Reporting
{
    public class ReportAccessor
    {
        public List<string> GetReportGroupNames(string applicationAbbreviation)
        {
            List<string> names = new List<string>();
            for (int i = 1; i <= 10; i++)
            {
                names.Add(string.Format("{0}{1}", applicationAbbreviation, i));
            }

            return names;
        }
    }
}
