/*
 * Reads and writes the ApplicationSettings row with ID 1 and lists organisations, issuing the same
 * SQL as LvmUtil but without its client or number helpers.
 */
using Eldavel.Mobile.Data;
using Eldavel.Mobile.Shared.Models.SharedLmvTM;
using System.Collections.Generic;
using System.Linq;

namespace Eldavel.Mobile.Data.TM
{
    public static class TMUtil
    {
        public static ApplicationSettings ApplicationSetting
        {
            get
            {
                // Reads the settings row by primary key 1 each time the property is accessed.
                return DataService.ReadByPrimaryId<ApplicationSettings>(1);
            }
        }

        public static void UpdateApplicationSettings(ApplicationSettings settings)
        {
            // A null GroupBy or CurrentOrg is written as 0, and all values are formatted unquoted
            // into the SQL.
            DataService.ExecuteNonQuery(string.Format("UPDATE ApplicationSettings SET Site = {0}, Area = {1}, Building = {2}, GroupBy = {3}, ExpandCollapse = {4}, CompleteTask = {5}, OrderBy = {6}, CurrentOrg = {7} WHERE ID = 1", settings.Site, settings.Area, settings.Building, settings.GroupBy ?? 0, settings.ExpandCollapse, settings.CompleteTask, settings.OrderBy, settings.CurrentOrg ?? 0));
        }

        public static List<Org> Orgs
        {
            get
            {
                // A null query result becomes an empty list.
                return DataService.ExecuteQuery<Org>("SELECT OrgID, CompanyName FROM Org") ?? new List<Org>();
            }
        }
    }
}
