/*
 * Reads and sets the selected organisation through the IsSelected flag on Org rows, and derives
 * the client and lab org ids from it, falling back to the logged-in user's OrgID.
 */
using Eldavel.Mobile.Data;
using Eldavel.Mobile.Shared.Models;
using Eldavel.Mobile.Shared.Models.LIMS;
using System.Collections.Generic;
using System.Linq;

namespace Eldavel.Mobile.Shared.Data.LIMS
{
    public static class LimsUtil
    {
        public static bool IsClientLogged => DataService.ExecuteScalar<int>("SELECT COUNT(OrgId) FROM Org WHERE IsClient = 1") > 0;
        public static void UpdateSelectedClient(int orgId)
        {
            // Clearing every flag first leaves at most one selected row once orgId is set; an
            // orgId with no row leaves none selected.
            DataService.ExecuteNonQuery($"UPDATE Org SET IsSelected = 0 WHERE IsSelected = 1");
            DataService.ExecuteNonQuery($"UPDATE Org SET IsSelected = 1 WHERE OrgId = {orgId}");
        }

        public static bool IsOrgSelected => DataService.ExecuteScalar<int>("SELECT COUNT(OrgId) FROM Org WHERE IsSelected = 1") > 0;
        public static int SelectedOrg => DataService.ExecuteScalar<int>("SELECT OrgId FROM Org WHERE IsSelected = 1");
        /// <summary>
        /// A selected client org gives its own id; a lab org, or no selection, gives the local
        /// user's OrgID. SelectedLabOrg mirrors this for IsClient = 0.
        /// </summary>
        public static int SelectedClientOrg => Organisation?.IsClient == 1 ? SelectedOrg : AppSettings.LocalUser.OrgID;
        public static int SelectedLabOrg => Organisation?.IsClient == 0 ? SelectedOrg : AppSettings.LocalUser.OrgID;

        public static List<Organisation> Orgs => DataService.ExecuteQuery<Organisation>("SELECT OrgId, CompanyName, IsSelected FROM Org") ?? new List<Organisation>();

        public static Organisation Organisation => DataService.ExecuteQuery<Organisation>("SELECT OrgId, IsClient FROM Org WHERE IsSelected = 1")?.FirstOrDefault();
    }
}
