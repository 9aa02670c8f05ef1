/*
 * Reads and writes the single ApplicationSettings row with ID 1, and lists organisations from the
 * local database through DataService. Each property runs its query on every read, and nothing is
 * cached here. The update methods build SQL text directly from their arguments.
 */
using Eldavel.Mobile.Data;
using Eldavel.Mobile.Shared.Models.SharedLmvTM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Eldavel.Mobile.Data.LMV
{
    public static class LvmUtil
    {
        public static ApplicationSettings ApplicationSetting
        {
            get
            {
                // Loads the row by primary key 1, which every query in this class treats as the
                // only settings row.
                return DataService.ReadByPrimaryId<ApplicationSettings>(1);
            }
        }

        public static int SelectedClient
        {
            get
            {
                // Reads only CurrentOrg, without loading the whole settings object.
                return DataService.ExecuteScalar<int>("SELECT CurrentOrg FROM ApplicationSettings WHERE ID = 1");
            }
        }

        public static void UpdateApplicationSettings(ApplicationSettings settings)
        {
            // Values are formatted unquoted into the SQL, so a null GroupBy or CurrentOrg is
            // written as 0.
            DataService.ExecuteNonQuery(string.Format("UPDATE ApplicationSettings SET Site = {0}, Area = {1}, Building = {2}, GroupBy = {3}, ExpandCollapse = {4}, CompleteTask = {5}, OrderBy = {6}, CurrentOrg = {7} WHERE ID = 1", settings.Site, settings.Area, settings.Building, settings.GroupBy ?? 0, settings.ExpandCollapse, settings.CompleteTask, settings.OrderBy, settings.CurrentOrg ?? 0));
        }

        public static List<Org> Orgs
        {
            get
            {
                // A null query result becomes an empty list, so callers can enumerate it without a
                // null check.
                return DataService.ExecuteQuery<Org>("SELECT OrgID, CompanyName FROM Org") ?? new List<Org>();
            }
        }

        public static List<ApplicationSettings> Setting
        {
            get
            {
                // Only ID and LastUpdatedCocNo are selected, so the other properties of each
                // returned object keep their defaults.
                return DataService.ExecuteQuery<ApplicationSettings>("SELECT ID,LastUpdatedCocNo FROM ApplicationSettings  WHERE ID = 1");
            }
        }

        public static void UpdateApplicationSettingsCocNo(string cocNo)
        {
            // Single quotes are doubled so the value stays one SQL string literal; a null cocNo
            // concatenates as an empty string and stores ''.
            DataService.ExecuteNonQuery("UPDATE ApplicationSettings SET LastUpdatedCocNo = '" + cocNo?.Replace("'", "''") + "' WHERE ID = 1");
        }
    }
}
