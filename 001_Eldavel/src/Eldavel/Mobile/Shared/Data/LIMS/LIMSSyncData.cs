/*
 * Stores reference data downloaded from the server in the local tables and, in the other
 * direction, gathers samples of saved jobs into one LIMSUploadData tree for upload. GetUploadData
 * reads Map_Entity rows of type 'S', 'B' and 'A' to decide whether a site, building or asset heads
 * its own branch, then adds the samples no mapping covers. After an upload, DeleteUploadItemData
 * walks the same three mapping types and removes the local rows behind them. Both directions turn
 * on Job.IsSaved: only samples of jobs with IsSaved = 1 are sent, and the mapped deletes keep
 * samples whose job has IsSaved = 0.
 */
using System;
using Eldavel.Mobile.Data;
using Eldavel.Mobile.Shared.Data;
using Eldavel.Mobile.Shared.Models.LIMS.DbModel;
using Eldavel.Mobile.Shared.Models.LIMS.Sync;
using Eldavel.Mobile.Shared.Sync;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace Eldavel.Mobile.Shared.Data.LIMS
{
    public class LIMSSyncData : ISyncData<object>
    {
        /// <summary>
        /// Writes each downloaded collection with one statement per row, in the order orgs, sites,
        /// buildings, assets, asset types, analysis types, matrix types. Every text value passes
        /// through OverrideSingleQuote before it goes between single quotes, ids go in unquoted,
        /// and IsClient is stored as 1 or 0.
        /// </summary>
        public static void InsertDownloadedData(LIMSDownloadData download)
        {
            foreach (Org org in download.Orgs)
            {
                // When a row clashes with an existing key, SQLite's OR REPLACE deletes the old row
                // and inserts this one, so Org columns not listed here, such as IsSelected read by
                // LimsUtil, take their defaults again.
                DataService.ExecuteNonQuery($"INSERT OR REPLACE INTO Org (OrgId, CompanyName, IsClient) VALUES ({org.OrgId}, '{org.CompanyName.OverrideSingleQuote()}', {(org.IsClient ? 1 : 0)});");
            }

            foreach (Site site in download.Sites)
            {
                DataService.ExecuteNonQuery($"INSERT OR REPLACE INTO Site (SiteId, SiteName, OrgId) VALUES ({site.SiteId}, '{site.SiteName.OverrideSingleQuote()}', {site.OrgId});");
            }

            foreach (Building building in download.Buildings)
            {
                DataService.ExecuteNonQuery($"INSERT OR REPLACE INTO Building (BuildingId, BuildingName, SiteId, OrgId) VALUES ({building.BuildingId}, '{building.BuildingName.OverrideSingleQuote()}', {building.SiteId}, {building.OrgId});");
            }

            foreach (Asset asset in download.Assets)
            {
                DataService.ExecuteNonQuery($"INSERT OR REPLACE INTO Asset (AssetId, AssetName, BuildingId, AssetTypeId, AreaName, SpaceName, OrgId) VALUES ({asset.AssetId}, '{asset.AssetName.OverrideSingleQuote()}', {asset.BuildingId}, {asset.AssetTypeId}, '{asset.AreaName.OverrideSingleQuote()}', '{asset.SpaceName.OverrideSingleQuote()}', {asset.OrgId});");
            }

            foreach (AssetType assetType in download.AssetTypes)
            {
                DataService.ExecuteNonQuery($"INSERT OR REPLACE INTO AssetType (AssetTypeId, AssetTypeName, OrgId) VALUES ({assetType.AssetTypeId}, '{assetType.AssetTypeName.OverrideSingleQuote()}', {assetType.OrgId});");
            }

            foreach (AnalysisType analysisType in download.AnalysisTypes)
            {
                DataService.ExecuteNonQuery($"INSERT OR REPLACE INTO AnalysisType (AnalysisTypeId, AnalysisTypeName) VALUES ({analysisType.AnalysisTypeId}, '{analysisType.AnalysisTypeName.OverrideSingleQuote()}');");
            }

            foreach (SysMatrixType matrix in download.SysMatrixTypes)
            {
                DataService.ExecuteNonQuery($"INSERT OR REPLACE INTO sys_MatrixType (MatrixTypeId, MatrixType) VALUES ({matrix.MatrixTypeId}, '{matrix.MatrixType.OverrideSingleQuote()}');");
            }
        }

        /// <summary>
        /// Reads CocNo from every Asset_Sample row, whatever its job's IsSaved state, and gives an
        /// empty array when the query returns null; GetUploadData sends this list with its upload
        /// item.
        /// </summary>
        public static string[] GetCocNos() => DataService.ExecuteQuery<UploadSample>("SELECT CocNo FROM Asset_Sample")?.Select(x => x.CocNo).ToArray() ?? new string[0];

        //GET UPLOAD DATA

        public List<object> UploadItems => GetUploadData();

        /// <summary>
        /// GetUploadData returns either no item or exactly one, so this yields that single
        /// LIMSUploadData, or null when nothing saved is waiting.
        /// </summary>
        public object GetUploadItem(int id) => GetUploadData(id).FirstOrDefault();

        /// <summary>
        /// True as soon as any sample exists locally; HasPendingUploads counts only samples whose
        /// job has IsSaved = 1, so a sample on an unsaved job alone makes this true and that false.
        /// </summary>
        public bool HasIncompleteAudit() => DataService.ExecuteScalar<int>("SELECT COUNT(SampleId) FROM Asset_Sample") > 0;

        public bool HasPendingUploads() => DataService.ExecuteScalar<int>($"SELECT COUNT(SampleId) FROM Asset_Sample a INNER JOIN Job j ON a.JobId = j.JobId WHERE j.IsSaved = 1") > 0;

        /// <summary>
        /// Builds the tree in four groups: sites mapped as 'S' with buildings, assets and samples
        /// below them; buildings mapped as 'B' with their assets and samples; assets mapped as 'A'
        /// with their samples; and samples whose asset has no mapping. Each query falls back to an
        /// empty list on null, so the loops and Any() calls below never see null.
        /// </summary>
        private List<object> GetUploadData(int id = 0)
        {
            List<object> items = new List<object>();

            // A site qualifies when it has an 'S' mapping and at least one building with a saved
            // job; the GROUP BY returns it once however many rows match, so two saved jobs on one
            // building still give one site.
            List<UploadSite> sites = DataService.ExecuteQuery<UploadSite>($"" +
                $"SELECT s.SiteId, s.SiteName, s.OrgId FROM Site s " +
                $"JOIN Map_Entity me ON me.SiteId = s.SiteId " +
                $"INNER JOIN Building b ON b.SiteId = s.SiteId " +
                $"INNER JOIN Job j ON J.BuildingId = b.BuildingId " +
                $" WHERE me.EntityType ='S' AND j.IsSaved = 1 " +
                $"GROUP BY s.SiteId, s.SiteName, s.OrgId") ?? new List<UploadSite>();

            foreach (UploadSite site in sites)
            {
                // Only buildings of this site that carry a saved job are kept, so a building whose
                // jobs are all unsaved is left out of the tree.
                List<UploadBuilding> buildings = DataService.ExecuteQuery<UploadBuilding>($"" +
                        $"SELECT b.BuildingId, BuildingName, b.SiteId, b.OrgId, b.Address " +
                        $"FROM Building b " +
                        $"INNER JOIN Job j ON b.BuildingId = j.BuildingId " +
                        $"WHERE b.SiteId = {site.SiteId} AND j.IsSaved = 1 " +
                        $"GROUP BY b.BuildingId, BuildingName, b.SiteId, b.OrgId") ?? new List<UploadBuilding>();

                foreach (UploadBuilding building in buildings)
                {
                    // GROUP BY keeps each asset once, however many saved jobs its building has.
                    List<UploadingAsset> assets = DataService.ExecuteQuery<UploadingAsset>($"" +
                        $"SELECT a.AssetId, a.AssetName, a.BuildingId, a.AssetTypeId, a.OrgId, a.AreaName, a.SpaceName " +
                        $"FROM Asset a " +
                        $"INNER JOIN Job j ON a.BuildingId = j.BuildingId " +
                        $"WHERE a.BuildingId = {building.BuildingId} AND j.IsSaved = 1 " +
                        $"GROUP BY a.AssetId, a.AssetName, a.BuildingId, a.AssetTypeId, a.OrgId") ?? new List<UploadingAsset>();

                    foreach (UploadingAsset asset in assets)
                    {
                        // Samples are filtered through their own job, so an asset in a building
                        // with a saved job still sends none of the samples recorded on an unsaved
                        // job.
                        List<UploadSample> samples = DataService.ExecuteQuery<UploadSample>($"" +
                            $"SELECT SampleId, AssetId, AnalysisTypeId, MatrixTypeId, DateOfSample, PrimaryOrgId, SecondaryOrgId, CocNo, Temperature, j.JobRef AS ClientReference, Customer " +
                            $"FROM Asset_Sample ass" +
                            $" JOIN Job j ON j.JobId = ass.JobId" +
                            $" WHERE AssetId = {asset.AssetId} AND j.IsSaved = 1") ?? new List<UploadSample>();

                        asset.Samples = samples?.ToArray();
                    }

                    building.Assets = assets?.ToArray();
                }

                site.Buildings = buildings?.ToArray();
            }

            List<UploadBuilding> mapBuildings = DataService.ExecuteQuery<UploadBuilding>($"" +
                $"SELECT b.BuildingId, b.BuildingName, b.SiteId, b.OrgId, b.Address" +
                $" FROM Building b" +
                $" JOIN Map_Entity me ON me.BuildingId = b.BuildingId" +
                $" INNER JOIN Job j ON j.BuildingId = b.BuildingId" +
                $" WHERE me.EntityType = 'B' AND j.IsSaved = 1" +
                $" GROUP BY b.BuildingId, b.BuildingName, b.SiteId, b.OrgId") ?? new List<UploadBuilding>();

            foreach (UploadBuilding building in mapBuildings)
            {
                // Unlike the site branch, this query does not join Job, so every asset of a mapped
                // building is sent, and one with no saved samples gets an empty Samples array.
                List<UploadingAsset> assets = DataService.ExecuteQuery<UploadingAsset>($"SELECT AssetId, AssetName, BuildingId, AssetTypeId, OrgId, AreaName, SpaceName FROM Asset WHERE BuildingId = {building.BuildingId}") ?? new List<UploadingAsset>();
                foreach (UploadingAsset asset in assets)
                {
                    List<UploadSample> samples = DataService.ExecuteQuery<UploadSample>($"" +
                        $"SELECT SampleId, AssetId, AnalysisTypeId, MatrixTypeId, DateOfSample, PrimaryOrgId, SecondaryOrgId, CocNo, Temperature, j.JobRef AS ClientReference, Customer" +
                        $" FROM Asset_Sample ass" +
                        $" JOIN Job j ON j.JobId = ass.JobId" +
                        $" WHERE AssetId = {asset.AssetId} AND j.IsSaved = 1") ?? new List<UploadSample>();

                    asset.Samples = samples?.ToArray();
                }

                building.Assets = assets?.ToArray();
            }

            // An asset qualifies when it has an 'A' mapping and its building has a saved job; that
            // job need not be the one its samples belong to, so the sample query below filters on
            // IsSaved separately.
            List<UploadingAsset> mapAssets = DataService.ExecuteQuery<UploadingAsset>($"" +
                $"SELECT a.AssetId, a.AssetName, a.BuildingId, a.AssetTypeId, a.OrgId, a.AreaName, a.SpaceName " +
                $"FROM Asset a " +
                $"JOIN Map_Entity me ON me.AssetId = a.AssetId " +
                $"INNER JOIN Job j ON j.BuildingId = a.BuildingId " +
                $"WHERE me.EntityType = 'A' AND j.IsSaved = 1" +
                $" GROUP BY a.AssetId, a.AssetName, a.BuildingId, a.AssetTypeId, a.OrgId") ?? new List<UploadingAsset>();

            foreach (UploadingAsset asset in mapAssets)
            {
                List<UploadSample> sampleData = DataService.ExecuteQuery<UploadSample>($"" +
                    $"SELECT SampleId, AssetId, AnalysisTypeId, MatrixTypeId, DateOfSample, PrimaryOrgId, SecondaryOrgId, CocNo, Temperature, " +
                    $"j.JobRef AS ClientReference, Customer" +
                    $" FROM Asset_Sample ass" +
                    $" JOIN Job j ON j.JobId = ass.JobId" +
                    $" WHERE AssetId = {asset.AssetId} AND j.IsSaved = 1") ?? new List<UploadSample>();

                asset.Samples = sampleData?.ToArray();
            }

            // Collects saved-job samples whose AssetId appears in no Map_Entity row of any type,
            // so they travel loose in Samples rather than under a site, building or asset.
            List<UploadSample> unLinkedSamples = DataService.ExecuteQuery<UploadSample>($"" +
                    $"SELECT SampleId, AssetId, AnalysisTypeId, MatrixTypeId, DateOfSample, PrimaryOrgId, SecondaryOrgId, CocNo, Temperature, j.JobRef AS ClientReference, Customer " +
                    $"FROM Asset_Sample ass " +
                    $"JOIN Job j ON j.JobId = ass.JobId " +
                    $"WHERE AssetId NOT IN (SELECT AssetId FROM Map_Entity) AND j.IsSaved = 1") ?? new List<UploadSample>();


            // CocNos is left out of this test: when the four groups are all empty, no item is
            // added and the caller gets an empty list, even if samples on unsaved jobs exist.
            if (sites.Any() || mapBuildings.Any() || mapAssets.Any() || unLinkedSamples.Any())
            {
                items.Add(new LIMSUploadData()
                {
                    Sites = sites?.ToArray(),
                    Buildings = mapBuildings?.ToArray(),
                    Assets = mapAssets?.ToArray(),
                    Samples = unLinkedSamples?.ToArray(),
                    CocNos = GetCocNos()
                });
            }

            return items;
        }

        //DELETE UPLOAD DATA
        public static void DeleteUploadItemData(LIMSUploadData item)
        {
            // Clears everything a site mapping points to, working from samples out to the site,
            // and then the mapping itself. Each row holds a single AssetId and BuildingId, so only
            // those ids are removed. Only mappings whose building has a saved (uploaded) job are
            // taken, and samples of a job still in progress are kept, so that job keeps its
            // building, assets and samples, and the site stays while any of its buildings does.
            List<MapEntity> mapSites = DataService.ExecuteQuery<MapEntity>("SELECT EntityId, SiteId, BuildingId, AssetId FROM Map_Entity WHERE  EntityType = 'S' AND BuildingId IN (SELECT BuildingId FROM Job WHERE IsSaved = 1)")?.ToList();
            // ExecuteQuery may give null and ?.ToList() passes it on, so each mapping group is
            // checked before its loop.
            if (mapSites != null)
            {
                foreach (MapEntity siteEntity in mapSites)
                {
                    DataService.ExecuteNonQuery($"DELETE FROM Asset_Sample WHERE AssetId = {siteEntity.AssetId} AND JobId NOT IN (SELECT JobId FROM Job WHERE IsSaved = 0);");
                    DataService.ExecuteNonQuery($"DELETE FROM Asset WHERE AssetId = {siteEntity.AssetId};");
                    DataService.ExecuteNonQuery($"DELETE FROM Building WHERE BuildingId = {siteEntity.BuildingId};");
                    // Runs after the building delete above, so the building just removed no longer
                    // counts; a site keeps its row while any other building still references it.
                    DataService.ExecuteNonQuery($"DELETE FROM Site WHERE SiteId = {siteEntity.SiteId} AND SiteId NOT IN (SELECT SiteId FROM Building);");
                    DataService.ExecuteNonQuery($"DELETE FROM Job WHERE BuildingId = {siteEntity.BuildingId};");
                    DataService.ExecuteNonQuery($"DELETE FROM Map_Entity WHERE EntityId = {siteEntity.EntityId}");
                }
            }

            // Building mappings go through the site steps minus the Site delete, so the parent
            // site row is left in place.
            List<MapEntity> mapBuildings = DataService.ExecuteQuery<MapEntity>("SELECT EntityId, SiteId, BuildingId, AssetId FROM Map_Entity WHERE  EntityType = 'B' AND BuildingId IN (SELECT BuildingId FROM Job WHERE IsSaved = 1)")?.ToList();
            if (mapBuildings != null)
            {
                foreach (MapEntity buildingEntity in mapBuildings)
                {
                    DataService.ExecuteNonQuery($"DELETE FROM Asset_Sample WHERE AssetId = {buildingEntity.AssetId} AND JobId NOT IN (SELECT JobId FROM Job WHERE IsSaved = 0);");
                    DataService.ExecuteNonQuery($"DELETE FROM Asset WHERE AssetId = {buildingEntity.AssetId};");
                    DataService.ExecuteNonQuery($"DELETE FROM Building WHERE BuildingId = {buildingEntity.BuildingId};");
                    DataService.ExecuteNonQuery($"DELETE FROM Job WHERE BuildingId = {buildingEntity.BuildingId};");
                    DataService.ExecuteNonQuery($"DELETE FROM Map_Entity WHERE EntityId = {buildingEntity.EntityId}");
                }
            }

            // Asset mappings remove only the asset, its samples and the jobs of its building; the
            // Building row stays.
            List<MapEntity> mapAssets = DataService.ExecuteQuery<MapEntity>("SELECT EntityId, SiteId, BuildingId, AssetId FROM Map_Entity WHERE EntityType = 'A' AND BuildingId IN (SELECT BuildingId FROM Job WHERE IsSaved = 1)")?.ToList();
            if (mapAssets != null)
            {
                foreach (MapEntity assetEntity in mapAssets)
                {
                    DataService.ExecuteNonQuery($"DELETE FROM Asset_Sample WHERE AssetId = {assetEntity.AssetId} AND JobId NOT IN (SELECT JobId FROM Job WHERE IsSaved = 0);");
                    DataService.ExecuteNonQuery($"DELETE FROM Asset WHERE AssetId = {assetEntity.AssetId};");
                    DataService.ExecuteNonQuery($"DELETE FROM Job WHERE BuildingId = {assetEntity.BuildingId};");
                    DataService.ExecuteNonQuery($"DELETE FROM Map_Entity WHERE EntityId = {assetEntity.EntityId}");
                }
            }

            // Removes by id the unmapped samples that were sent in Samples: an item whose Samples
            // hold ids 4 and 9 gives IN (4,9).
            DataService.ExecuteNonQuery($"DELETE FROM Asset_Sample WHERE SampleId IN ({string.Join(',', item.Samples?.Select(x => x.SampleId))})");
            // Their jobs go too, as the mapped jobs above do: a saved job left with no samples
            // has been uploaded in full.
            DataService.ExecuteNonQuery("DELETE FROM Job WHERE IsSaved = 1 AND JobId NOT IN (SELECT JobId FROM Asset_Sample)");
        }
    }
}
