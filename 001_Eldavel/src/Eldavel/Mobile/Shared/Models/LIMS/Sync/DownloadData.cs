/*
 * Data shapes for the sync download payload. LIMSDownloadData holds arrays of organisations,
 * sites, buildings, assets and the asset, analysis and matrix lookup types, plus a last-sync date
 * and an alert. The classes below it are the element types of those arrays. ToString renders the
 * arrays for logging, and HasData tells whether any content arrived.
 */
using System.Linq;

namespace Eldavel.Mobile.Shared.Models.LIMS.Sync
{
    public class LIMSDownloadData
    {
        public string LastSyncDate { get; set; }

        public Org[] Orgs { get; set; }
        public Site[] Sites { get; set; }
        public Building[] Buildings { get; set; }
        public Asset[] Assets { get; set; }
        public AssetType[] AssetTypes { get; set; }
        public AnalysisType[] AnalysisTypes { get; set; }
        public SysMatrixType[] SysMatrixTypes { get; set; }
        public SyncAlert Alert { get; set; }

        /// <summary>
        /// LastSyncDate and Alert are left out of this text, and each element is rendered by its
        /// own ToString.
        /// </summary>
        public override string ToString()
        {
            // A null array is printed as an empty list, so a payload with an omitted section can
            // still be logged.
            return "{" +
                $"'Orgs':[{string.Join(",", Orgs?.Select(x => x.ToString()).ToArray() ?? new string[0])}]" +
                $", 'Sites':[{string.Join(",", Sites?.Select(x => x.ToString()).ToArray() ?? new string[0])}]" +
                $", 'Buildings':[{string.Join(",", Buildings?.Select(x => x.ToString()).ToArray() ?? new string[0])}]" +
                $", 'Assets':[{string.Join(",", Assets?.Select(x => x.ToString()).ToArray() ?? new string[0])}]" +
                $", 'AssetTypes':[{string.Join(",", AssetTypes?.Select(x => x.ToString()).ToArray() ?? new string[0])}]" +
                $", 'AnalysisTypes':[{string.Join(",", AnalysisTypes?.Select(x => x.ToString()).ToArray() ?? new string[0])}]" +
                $", 'SysMatrixTypes':[{string.Join(",", SysMatrixTypes?.Select(x => x.ToString()).ToArray() ?? new string[0])}]" +
                "}";
        }

        /// <summary>
        /// Orgs are not counted, so a payload carrying only organisations reports no data. A null
        /// array counts as empty because ?.Length yields null and null &gt; 0 is false.
        /// </summary>
        public bool HasData()
        {
            return (Sites?.Length > 0 || Buildings?.Length > 0 || Assets?.Length > 0
                || AssetTypes?.Length > 0 || AnalysisTypes?.Length > 0 || SysMatrixTypes?.Length > 0);
        }
    }

    public class Org
    {
        public int OrgId { get; set; }
        public string CompanyName { get; set; }
        public bool IsClient { get; set; }
    }

    public class Site
    {
        public int SiteId { get; set; }
        public string SiteName { get; set; }
        public int OrgId { get; set; }
    }

    /// <summary>
    /// Carries fewer fields than BuildingTable: there is no Address, IsHistory or CustomerName
    /// here.
    /// </summary>
    public class Building
    {
        public int BuildingId { get; set; }
        public string BuildingName { get; set; }
        public int SiteId { get; set; }
        public int OrgId { get; set; }
    }

    /// <summary>
    /// Has the same fields as AssetTable.
    /// </summary>
    public class Asset
    {
        public int AssetId { get; set; }
        public string AssetName { get; set; }
        public int BuildingId { get; set; }
        public int AssetTypeId { get; set; }
        public string AreaName { get; set; }
        public string SpaceName { get; set; }
        public int OrgId { get; set; }
    }

    public class AssetType
    {
        public int AssetTypeId { get; set; }
        public string AssetTypeName { get; set; }
        public int OrgId { get; set; }
    }

    public class AnalysisType
    {
        public int AnalysisTypeId { get; set; }
        public string AnalysisTypeName { get; set; }
    }

    public class SysMatrixType
    {
        public int MatrixTypeId { get; set; }
        public string MatrixType { get; set; }
    }
}
