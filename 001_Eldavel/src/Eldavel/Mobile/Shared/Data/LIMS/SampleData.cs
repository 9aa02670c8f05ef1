/*
 * Reads and writes the LIMS tables (Site, Building, Asset, Map_Entity, Asset_Sample, Job and
 * lookup tables) by building SQL text and running it through DataService. Most readers turn a null
 * result into an empty list or null. Locations form a Site, Building, Asset chain: the insert
 * methods find existing rows by id or by whole-value name match, create missing ones with ids one
 * above the current maximum, and record each creation in Map_Entity. That row is tagged S for a
 * new site, B for a new building in an existing site, or A (or a type copied from existing rows)
 * for a new asset. DeleteData reads those tags back to decide how far up the chain an asset's
 * removal reaches, and InsertOrUpdateData calls it before saving an edited record again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Eldavel.Mobile.Data;
using Eldavel.Mobile.Shared.Models;
using Eldavel.Mobile.Shared.Models.LIMS;
using Eldavel.Mobile.Shared.Models.LIMS.DbModel;

namespace Eldavel.Mobile.Shared.Data.LIMS
{
    /// <summary>
    /// Holds no state of its own; every member goes to the database on each call, including the
    /// properties, so reading a property twice runs its query twice.
    /// </summary>
    public static class SampleData
    {
        /// <summary>
        /// Normalises a comma-separated id list for an SQL IN (...) clause: each token is trimmed,
        /// empty tokens are dropped, and the rest are parsed as long and written back in invariant
        /// form, so " 3, 12,,+7 " becomes "3,12,7". A token that is not an integer makes long.Parse
        /// throw FormatException, and one beyond the long range throws OverflowException, before
        /// any SQL is built.
        /// </summary>
        private static string IdList(string ids)
        {
            // Null, empty or whitespace-only input yields an empty string rather than an
            // exception.
            if (string.IsNullOrWhiteSpace(ids))
            {
                return string.Empty;
            }
            return string.Join(",", ids.Split(',')
                .Select(id => id.Trim())
                .Where(id => id.Length > 0)
                .Select(id => long.Parse(id, NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture)));
        }
        /// <summary>
        /// Looks up sites in the selected client org: a SiteId of 0 means search by name, and any
        /// other value means fetch that one site by id. Both paths return an empty list instead of
        /// null when the query yields nothing.
        /// </summary>
        public static IEnumerable<Site> GetSites(Site site)
        {
            var orgId = LimsUtil.SelectedClientOrg;
            List<Site> result;
            if (site.SiteId == 0)
            {
                // The name is wrapped in % on both sides, so "North" also matches "North Yard" and
                // "Upper North"; it passes through OverrideSingleQuote before being placed inside
                // the quoted literal.
                result = DataService.ExecuteQuery<Site>($"SELECT SiteId, SiteName FROM Site WHERE SiteName LIKE '%{site.SiteName.OverrideSingleQuote()}%' AND OrgId = {orgId}");
                if (result == null)
                {
                    return new List<Site>();
                }
            }
            else
            {
                result = DataService.ExecuteQuery<Site>($"SELECT SiteId, SiteName FROM Site WHERE SiteId = {site.SiteId} AND OrgId = {orgId}");
                if (result == null)
                {
                    result = new List<Site>();
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the buildings of the listed sites, with no org filter; siteIds goes through
        /// IdList, so a malformed id throws before the query runs.
        /// </summary>
        public static IEnumerable<Building> GetBuildings(string siteIds)
        {
            return DataService.ExecuteQuery<Building>($"SELECT BuildingId, BuildingName FROM Building WHERE SiteId IN ({IdList(siteIds)})")
                ?? new List<Building>();
        }

        /// <summary>
        /// Lists buildings that InsertOrUpdateHistoryBuilding has flagged as history, each with
        /// its site name.
        /// </summary>
        public static IEnumerable<BuildingSite> GetBuildingsByHistory()
        {
            // The inner join leaves out any flagged building whose SiteId has no matching Site
            // row.
            return DataService.ExecuteQuery<BuildingSite>("SELECT b.BuildingId,  b.BuildingName , b.SiteId, s.SiteName  FROM Building b INNER JOIN Site s ON b.SiteId=s.SiteId "
                + "WHERE IsHistory = 1")
                ?? new List<BuildingSite>();
        }

        /// <summary>
        /// Returns assets of one type across a list of buildings; unlike GetAssets it does not
        /// select AssetName, so that property stays unset on the results.
        /// </summary>
        public static IEnumerable<Asset> GetAssetsById(string buildingIds, int assetTypeId)
        {
            return DataService.ExecuteQuery<Asset>($"SELECT AssetId, AreaName, SpaceName FROM Asset WHERE BuildingId IN ({IdList(buildingIds)}) AND AssetTypeId = {assetTypeId}")
                ?? new List<Asset>();
        }

        /// <summary>
        /// AreaName and SpaceName are compared with LIKE but no added wildcards, so they must match
        /// the whole stored value, while % or _ inside them still act as wildcards. A null AreaName
        /// or SpaceName interpolates as an empty string, so it matches only rows holding an empty
        /// string, not NULL ones.
        /// </summary>
        public static IEnumerable<Asset> GetAssets(string buildingIds, Asset asset)
        {
            return DataService.ExecuteQuery<Asset>($"SELECT AssetId, AssetName, AreaName, SpaceName FROM Asset WHERE BuildingId IN ({IdList(buildingIds)})"
                + $" AND AssetTypeId = {asset.AssetTypeId} AND AreaName LIKE '{asset.AreaName?.OverrideSingleQuote()}' AND SpaceName LIKE '{asset.SpaceName?.OverrideSingleQuote()}'")
                ?? new List<Asset>();
        }

        /// <summary>
        /// Shorthand for every asset type of the selected org; each read reruns the query.
        /// </summary>
        public static IEnumerable<AssetType> AssetTypes => GetAssetTypes(null);

        /// <summary>
        /// A null argument returns all asset types of the selected client org; any other string
        /// becomes an IN list through IdList and narrows the result to those ids. Either way a null
        /// query result becomes an empty list.
        /// </summary>
        public static IEnumerable<AssetType> GetAssetTypes(string assetTypeIds)
        {
            var orgId = LimsUtil.SelectedClientOrg;
            List<AssetType> assets;
            if (assetTypeIds == null)
            {
                assets = DataService.ExecuteQuery<AssetType>($"SELECT AssetTypeId, AssetTypeName FROM AssetType WHERE OrgId = {orgId}")
                    ?? new List<AssetType>();
            }
            else
            {
                assets = DataService.ExecuteQuery<AssetType>($"SELECT AssetTypeId, AssetTypeName FROM AssetType WHERE OrgId = {orgId} AND AssetTypeId IN ({IdList(assetTypeIds)})");
                if (assets == null)
                {
                    return new List<AssetType>();
                }
            }
            return assets;
        }

        /// <summary>
        /// Not filtered by org, so every analysis type is returned; the query runs on each access.
        /// </summary>
        public static IEnumerable<AnalysisType> GetAnalysisType => DataService.ExecuteQuery<AnalysisType>("SELECT AnalysisTypeId, AnalysisTypeName FROM AnalysisType")
            ?? new List<AnalysisType>();

        /// <summary>
        /// Every matrix type from sys_MatrixType, queried on each access.
        /// </summary>
        public static IEnumerable<SysMatrixType> GetSysMatrixType => DataService.ExecuteQuery<SysMatrixType>("SELECT MatrixTypeId, MatrixType FROM sys_MatrixType")
            ?? new List<SysMatrixType>();

        /// <summary>
        /// True when at least one site of orgId matches siteName under LIKE; with no wildcards this
        /// is a whole-value match, so "North" does not match "North Yard". The two insert methods
        /// use it to choose between creating a site and reusing one.
        /// </summary>
        public static bool IsSiteExist(string siteName, int orgId) => DataService.ExecuteScalar<int>($"SELECT COUNT(SiteId) FROM Site WHERE SiteName LIKE '{siteName.OverrideSingleQuote()}' AND OrgId = {orgId}") > 0;

        /// <summary>
        /// Resolves a building within orgId, matching each of site and building by id when that id
        /// is non-zero and by whole-value name when it is 0; the four branches cover the four
        /// combinations. For example, site { SiteId = 0, SiteName = "North" } with building {
        /// BuildingId = 14 } finds building 14 only if it sits under a site named North in that
        /// org. Returns the first matching row, or null.
        /// </summary>
        public static Building SelectedBuilding(Site site, Building building, int orgId)
        {
            if (site.SiteId != 0 && building.BuildingId != 0)
            {
                // The org check is applied to the site's OrgId, not the building's.
                var result = DataService.ExecuteQuery<Building>("SELECT b.BuildingId, b.BuildingName, b.SiteId FROM Site s JOIN Building b ON s.SiteId = b.SiteId WHERE s.OrgId = "
                + $"{orgId} AND s.SiteId = {site.SiteId} AND b.BuildingId = {building.BuildingId}");
                if (result == null)
                {
                    return null;
                }
                return result.FirstOrDefault();
            }
            else if (site.SiteId != 0 && building.BuildingId == 0)
            {
                var result = DataService.ExecuteQuery<Building>("SELECT b.BuildingId, b.BuildingName, b.SiteId FROM Site s JOIN Building b ON s.SiteId = b.SiteId WHERE s.OrgId = "
                + $"{orgId} AND s.SiteId = {site.SiteId} AND b.BuildingName LIKE '{building.BuildingName.OverrideSingleQuote()}'");
                if (result == null)
                {
                    return null;
                }
                return result.FirstOrDefault();
            }
            else if (site.SiteId == 0 && building.BuildingId != 0)
            {
                var result = DataService.ExecuteQuery<Building>("SELECT b.BuildingId, b.BuildingName, b.SiteId FROM Site s JOIN Building b ON s.SiteId = b.SiteId WHERE s.OrgId = "
                + $"{orgId} AND s.SiteName LIKE '{site.SiteName.OverrideSingleQuote()}' AND b.BuildingId = {building.BuildingId}");
                if (result == null)
                {
                    return null;
                }
                return result.FirstOrDefault();
            }
            else
            {
                var result = DataService.ExecuteQuery<Building>("SELECT b.BuildingId, b.BuildingName, b.SiteId FROM Site s JOIN Building b ON s.SiteId = b.SiteId WHERE s.OrgId = "
                + $"{orgId} AND s.SiteName LIKE '{site.SiteName.OverrideSingleQuote()}' AND b.BuildingName LIKE '{building.BuildingName.OverrideSingleQuote()}'");
                if (result == null)
                {
                    return null;
                }
                return result.FirstOrDefault();
            }
        }

        /// <summary>
        /// Finds an existing asset that matches building, asset type, and whole-value name, area
        /// and space within orgId, and returns the first match or null. The insert methods reuse a
        /// non-null result's AssetId instead of creating an asset. The join to Building also
        /// requires the building row to exist.
        /// </summary>
        public static Asset SelectedAsset(Asset asset, int orgId)
        {
            var result = DataService.ExecuteQuery<Asset>("SELECT a.AssetId, a.AssetName, a.BuildingId, a.AreaName, a.SpaceName FROM Asset a JOIN Building b ON b.BuildingId = a.BuildingId WHERE a.OrgId = "
                + $"{orgId} AND a.BuildingId = {asset.BuildingId} AND a.AssetTypeId = {asset.AssetTypeId} AND a.AssetName LIKE '{asset.AssetName.OverrideSingleQuote()}' AND "
                + $"AreaName LIKE '{asset.AreaName.OverrideSingleQuote()}' AND SpaceName LIKE '{asset.SpaceName.OverrideSingleQuote()}'");
            if (result == null)
            {
                return null;
            }
            return result.FirstOrDefault();
        }

        /// <summary>
        /// Returns a site id for orgId: by id when SiteId is non-zero, which only confirms that the
        /// id belongs to the org, or by whole-value name match when it is 0.
        /// </summary>
        public static int SelectedSiteId(Site site, int orgId)
        {
            if (site.SiteId != 0)
            {
                return DataService.ExecuteScalar<int>($"SELECT SiteId FROM Site WHERE OrgId = {orgId} AND SiteId = {site.SiteId}");
            }
            return DataService.ExecuteScalar<int>($"SELECT SiteId FROM Site WHERE OrgId = {orgId} AND SiteName LIKE '{site.SiteName.OverrideSingleQuote()}'");
        }

        /// <summary>
        /// Ids of every asset in the building matching name, type, area and space; the PropInt
        /// alias lets each row map onto IntCast. A BuildingId of 0 returns an empty list without
        /// querying.
        /// </summary>
        public static List<IntCast> SelectedAssetIds(Asset asset, int orgId)
        {
            if (asset.BuildingId == 0)
            {
                return new List<IntCast>();
            }
            return DataService.ExecuteQuery<IntCast>($"SELECT AssetId AS PropInt FROM Asset WHERE OrgId = {orgId} AND BuildingId = {asset.BuildingId} AND AssetName LIKE '{asset.AssetName.OverrideSingleQuote()}'"
                + $" AND AssetTypeId = {asset.AssetTypeId} AND AreaName LIKE '{asset.AreaName?.OverrideSingleQuote()}' AND SpaceName LIKE '{asset.SpaceName?.OverrideSingleQuote()}'")
                ?? new List<IntCast>();
        }

        /// <summary>
        /// Saves a site, building and asset record, creating only the levels that do not yet exist,
        /// and returns data with SiteId, BuildingId and AssetId filled in. A non-zero assetId names
        /// the asset being edited: DeleteData runs first, so its Map_Entity rows, and any site,
        /// building or asset rows nothing else refers to, can be removed before the record is saved
        /// again.
        /// </summary>
        public static MapRecord InsertOrUpdateData(MapRecord data, int assetId)
        {
            if (assetId != 0)
            {
                DeleteData(assetId);
            }

            // OrgId is overwritten with the selected client org, whatever the caller set.
            data.OrgId = LimsUtil.SelectedClientOrg;
            // The three maxima are read once, after DeleteData, and each new id is its maximum
            // plus one; on an empty table IFNULL turns the missing maximum into 0, so the first id
            // is 1. For example, maxima 4, 9 and 20 give a new site 5, building 10 and asset 21.
            int maxSiteId = DataService.ExecuteScalar<int>("SELECT IFNULL(MAX(SiteId), 0) AS SiteId FROM Site");
            int maxBuildingId = DataService.ExecuteScalar<int>("SELECT IFNULL(MAX(BuildingId), 0) AS BuildingId FROM Building");
            int maxAssetId = DataService.ExecuteScalar<int>("SELECT IFNULL(MAX(AssetId), 0) AS AssetId FROM Asset");

            // The site name is unknown in this org, so site, building and asset are all new, and
            // the Map_Entity row is tagged "S"; DeleteData reads that tag as permission to remove
            // up to the site.
            if (!IsSiteExist(data.SiteName, data.OrgId))
            {
                data.SiteId = maxSiteId + 1;
                DataService.ExecuteInsert(new SiteTable
                {
                    SiteId = maxSiteId + 1,
                    SiteName = data.SiteName,
                    OrgId = data.OrgId
                });

                // Each new id is written into data before its insert, so the rows inserted after
                // it can refer to it.
                data.BuildingId = maxBuildingId + 1;
                DataService.ExecuteInsert(new BuildingTable
                {
                    BuildingId = maxBuildingId + 1,
                    BuildingName = data.BuildingName,
                    SiteId = data.SiteId,
                    OrgId = data.OrgId,
                    Address = data.Address
                });

                data.AssetId = maxAssetId + 1;
                DataService.ExecuteInsert(new AssetTable
                {
                    AssetId = maxAssetId + 1,
                    AssetName = data.AssetName,
                    BuildingId = data.BuildingId,
                    AssetTypeId = data.AssetTypeId,
                    AreaName = data.AreaName,
                    SpaceName = data.SpaceName,
                    OrgId = data.OrgId
                });

                DataService.ExecuteInsert(new MapEntity
                {
                    SiteId = data.SiteId,
                    BuildingId = data.BuildingId,
                    AssetId = data.AssetId,
                    EntityType = "S"
                });
            }
            else
            {
                // The site exists, so the building is looked up by id or name under it, and data's
                // ids are replaced with the stored ones.
                var building = SelectedBuilding(new Site { SiteId = data.SiteId, SiteName = data.SiteName }, new Building { BuildingId = data.BuildingId, BuildingName = data.BuildingName }, data.OrgId);
                if (building != null)
                {
                    data.BuildingId = building.BuildingId;
                    data.SiteId = building.SiteId;

                    // When a matching asset is found, its id is reused and nothing is inserted.
                    var assetRecord = SelectedAsset(new Asset { BuildingId = data.BuildingId, AssetName = data.AssetName, AssetTypeId = data.AssetTypeId, AreaName = data.AreaName, SpaceName = data.SpaceName }, data.OrgId);
                    if (assetRecord != null)
                    {
                        data.AssetId = assetRecord.AssetId;
                    }
                    else
                    {
                        // For a new asset in an existing building, the Map_Entity type is copied
                        // from a row already recorded for that building, or is "A" when there is
                        // none.
                        var entityType = DataService.ExecuteScalar<string>($"Select EntityType From Map_Entity WHERE BuildingId = {data.BuildingId}");

                        data.AssetId = maxAssetId + 1;
                        DataService.ExecuteInsert(new AssetTable
                        {
                            AssetId = maxAssetId + 1,
                            AssetName = data.AssetName,
                            BuildingId = data.BuildingId,
                            AssetTypeId = data.AssetTypeId,
                            AreaName = data.AreaName,
                            SpaceName = data.SpaceName,
                            OrgId = data.OrgId
                        });

                        DataService.ExecuteInsert(new MapEntity
                        {
                            SiteId = data.SiteId,
                            BuildingId = data.BuildingId,
                            AssetId = data.AssetId,
                            EntityType = string.IsNullOrEmpty(entityType) ? "A" : entityType
                        });
                    }
                }
                else
                {
                    // For a new building in an existing site, the site id is resolved by id or
                    // name, and the entity type is taken from one of the site's map rows that is
                    // not "A", or is "B" when there is none.
                    data.SiteId = SelectedSiteId(new Site { SiteId = data.SiteId, SiteName = data.SiteName }, data.OrgId);
                    var entityType = DataService.ExecuteScalar<string>($"Select EntityType From Map_Entity WHERE SiteId = {data.SiteId} AND EntityType != 'A'");

                    data.BuildingId = maxBuildingId + 1;
                    DataService.ExecuteInsert(new BuildingTable
                    {
                        BuildingId = maxBuildingId + 1,
                        BuildingName = data.BuildingName,
                        SiteId = data.SiteId,
                        OrgId = data.OrgId,
                        Address = data.Address
                    });

                    data.AssetId = maxAssetId + 1;
                    DataService.ExecuteInsert(new AssetTable
                    {
                        AssetId = maxAssetId + 1,
                        AssetName = data.AssetName,
                        BuildingId = data.BuildingId,
                        AssetTypeId = data.AssetTypeId,
                        AreaName = data.AreaName,
                        SpaceName = data.SpaceName,
                        OrgId = data.OrgId
                    });

                    DataService.ExecuteInsert(new MapEntity
                    {
                        SiteId = data.SiteId,
                        BuildingId = data.BuildingId,
                        AssetId = data.AssetId,
                        EntityType = string.IsNullOrEmpty(entityType) ? "B" : entityType
                    });
                }
            }
            return data;
        }

        /// <summary>
        /// Marks a building as a history building with a customer name, creating the site and
        /// building when they do not exist. It follows the same site and building lookup as
        /// InsertOrUpdateData but never creates an asset; GetBuildingsByHistory lists the buildings
        /// it flags.
        /// </summary>
        public static MapRecord InsertOrUpdateHistoryBuilding(MapRecord data)
        {
            data.OrgId = LimsUtil.SelectedClientOrg;
            // As in InsertOrUpdateData, each new id is the current maximum plus one.
            int maxSiteId = DataService.ExecuteScalar<int>("SELECT IFNULL(MAX(SiteId), 0) AS SiteId FROM Site");
            int maxBuildingId = DataService.ExecuteScalar<int>("SELECT IFNULL(MAX(BuildingId), 0) AS BuildingId FROM Building");

            if (!IsSiteExist(data.SiteName, data.OrgId))
            {
                data.SiteId = maxSiteId + 1;
                DataService.ExecuteInsert(new SiteTable
                {
                    SiteId = maxSiteId + 1,
                    SiteName = data.SiteName,
                    OrgId = data.OrgId
                });

                data.BuildingId = maxBuildingId + 1;

                DataService.ExecuteInsert(new BuildingTable
                {
                   BuildingId = maxBuildingId + 1,
                   BuildingName = data.BuildingName,
                   SiteId = data.SiteId,
                   OrgId = data.OrgId,
                   Address = data.Address,
                   IsHistory = 1,
                   CustomerName = data.CustomerName
                });

                // The map row for a brand-new site leaves AssetId unset, since no asset is created
                // here.
                DataService.ExecuteInsert(new MapEntity
                {
                    SiteId = data.SiteId,
                    BuildingId = data.BuildingId,
                    EntityType = "S"
                });
            }
            else
            {
                var building = SelectedBuilding(new Site { SiteId = data.SiteId, SiteName = data.SiteName }, new Building { BuildingId = data.BuildingId, BuildingName = data.BuildingName }, data.OrgId);
                if (building != null)
                {
                    data.BuildingId = building.BuildingId;
                    data.SiteId = building.SiteId;
                    // An existing building is flagged in place; a null CustomerName is written as
                    // an empty string rather than NULL.
                    DataService.ExecuteNonQuery($"UPDATE Building SET IsHistory = 1, CustomerName = '{data.CustomerName?.OverrideSingleQuote()}' WHERE BuildingId = {data.BuildingId}");
                }
                else
                {
                    data.SiteId = SelectedSiteId(new Site { SiteId = data.SiteId, SiteName = data.SiteName }, data.OrgId);
                    var entityType = DataService.ExecuteScalar<string>($"Select EntityType From Map_Entity WHERE SiteId = {data.SiteId} AND EntityType != 'A'");

                    data.BuildingId = maxBuildingId + 1;
                    DataService.ExecuteInsert(new BuildingTable
                    {
                        BuildingId = maxBuildingId + 1,
                        BuildingName = data.BuildingName,
                        SiteId = data.SiteId,
                        OrgId = data.OrgId,
                        Address = data.Address,
                        IsHistory = 1,
                        CustomerName = data.CustomerName
                    });

                    // Unlike the new-site branch, this row carries whatever AssetId the caller put
                    // in data.
                    DataService.ExecuteInsert(new MapEntity
                    {
                        SiteId = data.SiteId,
                        BuildingId = data.BuildingId,
                        AssetId = data.AssetId,
                        EntityType = string.IsNullOrEmpty(entityType) ? "B" : entityType
                    });
                }
            }
            return data;
        }

        /// <summary>
        /// Looks for a sample with the same analysis type and matrix type, taken on the same
        /// calendar day as sampleDate, for any asset in the comma-separated assetId list. DATE() on
        /// both sides drops the time of day, so a morning sample and an evening sample on one day
        /// match. A non-zero result passed to InsertOrUpdateSample makes it update that sample
        /// instead of inserting a new one.
        /// </summary>
        public static int CheckExistingSampleData(int analysisId, int matrixTypeId, string sampleDate, string assetId)
        {
            return DataService.ExecuteScalar<int>($"SELECT SampleId FROM Asset_Sample WHERE AnalysisTypeId = {analysisId} AND MatrixTypeId = {matrixTypeId} AND DATE(DateofSample) = DATE('{sampleDate?.OverrideSingleQuote()}') AND AssetId IN ({IdList(assetId)});");
        }

        /// <summary>
        /// A non-zero sampleId overwrites sample.SampleId before the update, so the row changed is
        /// the one sampleId names; 0 inserts the sample as given.
        /// </summary>
        public static void InsertOrUpdateSample(Sample sample, int sampleId)
        {
            if (sampleId != 0)
            {
                sample.SampleId = sampleId;
                DataService.ExecuteUpdate(sample);
            }
            else
            {
                DataService.ExecuteInsert(sample);
            }
        }

        /// <summary>
        /// Samples for the current client org and lab org pair, with asset name and analysis type
        /// name attached. The inner joins leave out samples whose asset or analysis type row is
        /// missing, and each read reruns the query.
        /// </summary>
        public static List<AssetSample> Samples
        {
            get
            {
                var primaryOrgId = LimsUtil.SelectedClientOrg;
                var secondaryOrgId = LimsUtil.SelectedLabOrg;
                StringBuilder query = new StringBuilder();
                query.Append("SELECT asl.SampleId, asl.AssetId, a.AssetName, at.AnalysisTypeName, asl.DateofSample, ");
                query.Append("asl.CocNo FROM Asset_Sample asl ");
                query.Append("INNER JOIN Asset a ON a.AssetId = asl.AssetId ");
                query.Append("INNER JOIN AnalysisType at ON at.AnalysisTypeId = asl.AnalysisTypeId ");
                query.Append($"WHERE asl.PrimaryOrgId = {primaryOrgId} AND asl.SecondaryOrgId = {secondaryOrgId}");

                return DataService.ExecuteQuery<AssetSample>(query.ToString()) ?? new List<AssetSample>();
            }
        }

        /// <summary>
        /// Removes the location rows of an asset whose last sample is going away, and acts only
        /// when the asset has exactly one Asset_Sample row; with 0 or 2 or more samples nothing
        /// changes. It does not delete the sample itself. For the first Map_Entity row of each type
        /// S, B and A, it removes the map row along with any site, building or asset that no other
        /// map row refers to.
        /// </summary>
        public static void DeleteData(int assetId)
        {
            var sampleCount = DataService.ExecuteScalar<int>($"SELECT COUNT(SampleId) FROM Asset_Sample WHERE AssetId = {assetId}");

            if (sampleCount == 1)
            {
                var siteQuery = $"SELECT EntityId, SiteId, BuildingId, AssetId FROM Map_Entity WHERE AssetId = {assetId} AND EntityType = 'S'";
                var siteRows = DataService.ExecuteQuery<MapEntity>(siteQuery);
                MapEntity siteResult;
                if (siteRows == null) { siteResult = null; }
                else { siteResult = siteRows.FirstOrDefault(); }

                var buildingQuery = $"SELECT EntityId, SiteId, BuildingId, AssetId FROM Map_Entity WHERE AssetId = {assetId} AND EntityType = 'B'";
                var buildingRows = DataService.ExecuteQuery<MapEntity>(buildingQuery);
                MapEntity buildingResult;
                if (buildingRows == null) { buildingResult = null; }
                else { buildingResult = buildingRows.FirstOrDefault(); }

                var assetQuery = $"SELECT EntityId, SiteId, BuildingId, AssetId FROM Map_Entity WHERE AssetId = {assetId} AND EntityType = 'A'";
                var assetRows = DataService.ExecuteQuery<MapEntity>(assetQuery);
                MapEntity assetResult;
                if (assetRows == null) { assetResult = null; }
                else { assetResult = assetRows.FirstOrDefault(); }

                // For an "S" row, each count includes the row itself, so 1 means no other map row
                // refers to that site, building or asset. For example, if site 5 appears in two
                // map rows and building 10 in one, the site is kept while building 10 and the
                // asset are deleted. A repeated delete of the same building or asset later in the
                // block finds nothing left to remove.
                if (siteResult != null)
                {
                    var siteMapRecordCount = DataService.ExecuteScalar<int>($"SELECT COUNT(SiteId) FROM Map_Entity WHERE SiteId = {siteResult.SiteId}");
                    var buildingMapRecordCount = DataService.ExecuteScalar<int>($"SELECT COUNT(BuildingId) FROM Map_Entity WHERE BuildingId = {siteResult.BuildingId}");
                    var assetMapRecordCount = DataService.ExecuteScalar<int>($"SELECT COUNT(AssetId) FROM Map_Entity WHERE AssetId = {siteResult.AssetId}");

                    if (siteMapRecordCount == 1)
                    {
                        DataService.ExecuteNonQuery($"DELETE FROM Site WHERE SiteId = {siteResult.SiteId}");
                        DataService.ExecuteNonQuery($"DELETE FROM Building WHERE BuildingId = {siteResult.BuildingId}");
                        DataService.ExecuteNonQuery($"DELETE FROM Asset WHERE AssetId = {siteResult.AssetId}");
                    }
                    if (buildingMapRecordCount == 1)
                    {
                        DataService.ExecuteNonQuery($"DELETE FROM Building WHERE BuildingId = {siteResult.BuildingId}");
                        DataService.ExecuteNonQuery($"DELETE FROM Asset WHERE AssetId = {siteResult.AssetId}");
                    }
                    if (assetMapRecordCount == 1)
                    {
                        DataService.ExecuteNonQuery($"DELETE FROM Asset WHERE AssetId = {siteResult.AssetId}");
                    }
                    // The map row is deleted last so that it was still included in the counts
                    // above.
                    DataService.ExecuteNonQuery($"DELETE FROM Map_Entity WHERE EntityId = {siteResult.EntityId}");
                }
                // A "B" row never removes a site, so only the building and asset counts are
                // checked.
                if (buildingResult != null)
                {
                    var buildingMapRecordCount = DataService.ExecuteScalar<int>($"SELECT COUNT(BuildingId) FROM Map_Entity WHERE BuildingId = {buildingResult.BuildingId}");
                    var assetMapRecordCount = DataService.ExecuteScalar<int>($"SELECT COUNT(AssetId) FROM Map_Entity WHERE AssetId = {buildingResult.AssetId}");

                    if (buildingMapRecordCount == 1)
                    {
                        DataService.ExecuteNonQuery($"DELETE FROM Building WHERE BuildingId = {buildingResult.BuildingId}");
                        DataService.ExecuteNonQuery($"DELETE FROM Asset WHERE AssetId = {buildingResult.AssetId}");
                    }
                    if (assetMapRecordCount == 1)
                    {
                        DataService.ExecuteNonQuery($"DELETE FROM Asset WHERE AssetId = {buildingResult.AssetId}");
                    }
                    DataService.ExecuteNonQuery($"DELETE FROM Map_Entity WHERE EntityId = {buildingResult.EntityId}");
                }
                // An "A" row's asset is deleted without checking a use count.
                if (assetResult != null)
                {
                    DataService.ExecuteNonQuery($"DELETE FROM Asset WHERE AssetId = {assetResult.AssetId}");
                    DataService.ExecuteNonQuery($"DELETE FROM Map_Entity WHERE EntityId = {assetResult.EntityId}");
                }
            }
        }

        /// <summary>
        /// Deletes only the sample row. DeleteData acts only while the asset still has exactly one
        /// sample, so it must run before this call to clear that asset's location rows.
        /// </summary>
        public static void DeleteSample(int sampleId)
        {
            DataService.ExecuteNonQuery($"DELETE FROM Asset_Sample WHERE SampleId = {sampleId}");
        }

        /// <summary>
        /// Loads one sample with its job, org, temperature and reference fields; returns null when
        /// no row matches.
        /// </summary>
        public static Sample Sample(int sampleId)
        {
            var result = DataService.ExecuteQuery<Sample>("SELECT SampleId, JobId, AssetId, AnalysisTypeId, MatrixTypeId, DateOfSample, PrimaryOrgId, Temperature, CocNo, ClientReference, Customer FROM Asset_Sample "
                    + $"WHERE SampleId = {sampleId}");
            if (result == null)
            {
                return null;
            }
            return result.FirstOrDefault();
        }

        /// <summary>
        /// Rebuilds a full MapRecord (site, building, asset and asset type) for one asset, in the
        /// shape InsertOrUpdateData accepts. The inner joins give null unless every level exists
        /// and the site belongs to orgId.
        /// </summary>
        public static MapRecord GetData(int assetId, int orgId)
        {
            var query = new StringBuilder();
            query.Append("SELECT s.SiteId, s.SiteName, b.BuildingId, b.BuildingName, b.Address, a.AssetId, a.AssetName, ");
            query.Append("a.AreaName, a.SpaceName, at.AssetTypeId, at.AssetTypeName FROM Site s ");
            query.Append("INNER JOIN Building b ON b.SiteId = s.SiteId ");
            query.Append("INNER JOIN Asset a ON a.BuildingId = b.BuildingId ");
            query.Append("INNER JOIN AssetType at ON at.AssetTypeId = a.AssetTypeId ");
            query.Append($"WHERE s.OrgId = {orgId} AND a.AssetId = {assetId}");

            var result = DataService.ExecuteQuery<MapRecord>(query.ToString());
            if (result == null)
            {
                return null;
            }
            return result.FirstOrDefault();
        }

        /// <summary>
        /// True when at least one Map_Entity row refers to the asset.
        /// </summary>
        public static bool IsNewAsset(int assetId) => DataService.ExecuteScalar<int>($"SELECT COUNT(AssetId) FROM Map_Entity WHERE AssetId = {assetId}") > 0;

        /// <summary>
        /// True when the asset has at least one AssetArea row.
        /// </summary>
        public static bool IsNewArea(int assetId) => DataService.ExecuteScalar<int>($"SELECT COUNT(AssetId) FROM AssetArea WHERE AssetId = {assetId}") > 0;

        /// <summary>
        /// True when the asset has at least one AssetSpace row.
        /// </summary>
        public static bool IsNewSpace(int assetId) => DataService.ExecuteScalar<int>($"SELECT COUNT(AssetId) FROM AssetSpace WHERE AssetId = {assetId}") > 0;

        /// <summary>
        /// An areaName that IsNullOrEmpty reports as empty returns every sys_AssetArea row;
        /// otherwise it returns the areas whose name contains areaName anywhere. The result is
        /// never null.
        /// </summary>
        public static IEnumerable<SysAssetArea> GetAssetAreas(string areaName)
        {
            List<SysAssetArea> assets;
            if (!areaName.IsNullOrEmpty())
            {
                assets = DataService.ExecuteQuery<SysAssetArea>("SELECT AreaId, AreaName FROM sys_AssetArea WHERE AreaName LIKE '%" + areaName.OverrideSingleQuote() + "%'");
                if (assets == null)
                {
                    return new List<SysAssetArea>();
                }
            }
            else
            {
                assets = DataService.ExecuteQuery<SysAssetArea>("SELECT AreaId, AreaName FROM sys_AssetArea") ?? new List<SysAssetArea>();
            }
            return assets;
        }

        /// <summary>
        /// Keeps one job per building. If a job already exists for data.BuildingId, data takes its
        /// JobId and that row is updated; otherwise data is inserted. The return value is
        /// data.JobId after ExecuteInsert, so on insert it holds whatever that call left there.
        /// </summary>
        public static int InsertOrUpdateJob(Job data)
        {
            int jobId = DataService.ExecuteScalar<int>("SELECT JobId FROM Job WHERE BuildingId = " + data.BuildingId + "");

            if (jobId != 0)
            {
                data.JobId = jobId;
                DataService.ExecuteUpdate(data);
                return data.JobId;
            }
            else
            {
                DataService.ExecuteInsert(data);
                return data.JobId;
            }
        }

        /// <summary>
        /// First job recorded for the building, or null.
        /// </summary>
        public static Job GetJobByBuildingId(int BuildingId)
        {
            var result = DataService.ExecuteQuery<Job>("SELECT JobId, JobRef, BuildingId, UpdatedDateTime, IsSaved FROM Job "
                    + "WHERE  BuildingId = " + BuildingId + "");
            if (result == null)
            {
                return null;
            }
            return result.FirstOrDefault();
        }
        /// <summary>
        /// Every sample in Asset_Sample, across all orgs and jobs, with no empty-list fallback,
        /// unlike most readers here.
        /// </summary>
        public static IEnumerable<Sample> GetSamples()
        {
            return DataService.ExecuteQuery<Sample>("SELECT SampleId, AssetId, AnalysisTypeId, DateOfSample, CocNo, MatrixTypeId FROM Asset_Sample ");
        }

        /// <summary>
        /// Samples of one job and matrix type with their asset, asset type and analysis type names;
        /// the left joins keep a sample whose asset or types are missing, just without those names.
        /// </summary>
        public static IEnumerable<SelectSamples> GetSamplesForSelectSample(int matrixTypeId, int jobId)
        {
            return DataService.ExecuteQuery<SelectSamples>("SELECT SampleId, CocNo,  a.MatrixTypeId, AssetTypeName, AssetName, AreaName, SpaceName, IsCollected, a.AnalysisTypeId, al.AnalysisTypeName FROM Asset_Sample a "
                    + "LEFT JOIN ASSET ae on a.AssetId = ae.AssetId LEFT JOIN AssetType at ON ae.AssetTypeId = at.AssetTypeId LEFT JOIN AnalysisType al ON a.AnalysisTypeId = al.AnalysisTypeId"
                    + $" WHERE a.MatrixTypeId = {matrixTypeId} AND a.JobId = {jobId}");
        }
        /// <summary>
        /// Loads one sample including IsCollected, which Sample() does not select; null when no row
        /// matches.
        /// </summary>
        public static Sample GetSamplesById(int SampleId)
        {
            var result = DataService.ExecuteQuery<Sample>("SELECT JobId, SampleId, AssetId, Temperature, AnalysisTypeId, DateOfSample, CocNo, MatrixTypeId, IsCollected FROM Asset_Sample "
                    + $"WHERE SampleId = {SampleId} ");
            if (result == null)
            {
                return null;
            }
            return result.FirstOrDefault();
        }

        /// <summary>
        /// Sets date, temperature and collected flag in one statement sent through ExecuteQuery.
        /// The temperature is formatted with the invariant culture, so 21.5 is written as 21.5 even
        /// where the device culture would write 21,5, which SQL would read as two values.
        /// </summary>
        public static IEnumerable<Sample> UpdateSamplesDateAndTimeById(int SampleId, string date, decimal temperature, int isCollected)
        {
            return DataService.ExecuteQuery<Sample>($"UPDATE Asset_Sample SET DateOfSample ='{date?.OverrideSingleQuote()}', Temperature = {temperature.ToString(CultureInfo.InvariantCulture)}, IsCollected = {isCollected} "
                    + $"WHERE SampleId = {SampleId} ");
        }

        /// <summary>
        /// Counts a job's samples per matrix type; grouping is on the matrix type name, so two ids
        /// that share a name are counted together.
        /// </summary>
        public static IEnumerable<MatrixTypeSample> GetSamplesAndMatrix(int JobId)
        {
            return DataService.ExecuteQuery<MatrixTypeSample>("SELECT  m.MatrixTypeId, MatrixType , COUNT (SampleId) AS NoOfSamples FROM Asset_Sample s "
                    + $" INNER JOIN Job j ON j.jobid = s.jobid INNER JOIN sys_MatrixType m ON m.MatrixTypeId = s.MatrixTypeId  WHERE j.JobId = {JobId} group by MatrixType");
        }

        /// <summary>
        /// Together with GetSamplesCollectedbyJobId this gives a job's progress, for example 3
        /// collected out of 8.
        /// </summary>
        public static int GetAllSampleCount(int JobId)
        {
            return DataService.ExecuteScalar<int>($"SELECT  COUNT(SampleId) FROM Asset_Sample  WHERE JobId = {JobId}");
        }

        public static int GetSamplesCollectedbyJobId(int JobId)
        {
            return DataService.ExecuteScalar<int>($"Select COUNT(SampleId) From Asset_Sample WHERE JobId = {JobId} AND IsCollected = 1");
        }

        /// <summary>
        /// Returns 1 when the job is marked saved and 0 otherwise, computed as a count.
        /// </summary>
        public static int GetIsSavedJob(int JobId)
        {
            return DataService.ExecuteScalar<int>($"SELECT  COUNT(JobId) FROM Job  WHERE JobId = {JobId} AND IsSaved = 1");
        }
        /// <summary>
        /// Name of the sample's analysis type, found through its AnalysisTypeId.
        /// </summary>
        public static string GetAnalysisTypeById(int SampleId)
        {
            return DataService.ExecuteScalar<string>($"SELECT AnalysisTypeName FROM Asset_Sample s INNER JOIN AnalysisType t "
                + $"ON s.AnalysisTypeId = t.AnalysisTypeId  WHERE SampleId = {SampleId}");
        }

        /// <summary>
        /// Only uncollected samples (IsCollected = 0) are removed; collected ones stay with the
        /// job.
        /// </summary>
        public static void DeleteSamplesByJobId(int JobId)
        {
            DataService.ExecuteNonQuery($"DELETE FROM Asset_Sample  WHERE IsCollected = 0 AND JobId = {JobId}");
        }

        public static void UpdateJobIsSave(int JobId, int saveValue)
        {
            DataService.ExecuteNonQuery($"UPDATE Job SET IsSaved = {saveValue} WHERE JobId = {JobId}");
        }

        /// <summary>
        /// Returns Building objects carrying only SiteId and BuildingId for the job's building.
        /// </summary>
        public static IEnumerable<Building> GetBuildingAndSiteIds(int JobId)
        {
            return DataService.ExecuteQuery<Building>($"SELECT  b.SiteId,b.BuildingId FROM Job j INNER JOIN Building b on j.BuildingId = b.BuildingId  WHERE j.JobId = {JobId}");
        }

        /// <summary>
        /// The customer name stored on the job's building, which InsertOrUpdateHistoryBuilding
        /// sets.
        /// </summary>
        public static string GetCustomerName(int JobId)
        {
            return DataService.ExecuteScalar<string>($"SELECT  b.CustomerName FROM Job j INNER JOIN Building b on j.BuildingId = b.BuildingId  WHERE j.JobId = {JobId}");
        }

        /// <summary>
        /// Checks the asset name across the whole org, regardless of building, type, area or space.
        /// </summary>
        public static bool IsAssetExist(string assetName, int orgId) => DataService.ExecuteScalar<int>($"SELECT COUNT(AssetId) FROM Asset WHERE AssetName LIKE '{assetName.OverrideSingleQuote()}' AND OrgId = {orgId}") > 0;

        /// <summary>
        /// This setter and the next one also write IsCollected, so the caller must pass the
        /// intended collected state along with the new value.
        /// </summary>
        public static void UpdateSampleAssetById(int AssetId, int SampleId, int isCollected)
        {
            DataService.ExecuteNonQuery($"UPDATE Asset_Sample SET AssetId ={AssetId}, IsCollected = {isCollected}  WHERE SampleId = {SampleId} ");
        }

        public static void UpdateSampleAnalysisTypeById(int AnalysisTypeId, int SampleId, int isCollected)
        {
            DataService.ExecuteNonQuery($"UPDATE Asset_Sample SET AnalysisTypeId = {AnalysisTypeId}, IsCollected = {isCollected}  WHERE SampleId = {SampleId} ");
        }

        public static IEnumerable<AnalysisTypeSamples> GetAnalysisTypeBySamples => DataService.ExecuteQuery<AnalysisTypeSamples>("SELECT AnalysisTypeId, AnalysisTypeName FROM AnalysisType")
            ?? new List<AnalysisTypeSamples>();

        /// <summary>
        /// Assigns a sample to an asset. It reuses a matching asset in data's building, or creates
        /// one with id maximum plus one and a Map_Entity row whose type is copied from the
        /// building's rows or defaults to "A". data.SiteId and data.BuildingId must already hold
        /// existing ids, since no site or building is created here.
        /// </summary>
        public static MapRecord InsertOrUpdateAsset(MapRecord data, int sampleId, int isCollected)
        {
            data.OrgId = LimsUtil.SelectedClientOrg;
            var assetResult = SelectedAsset(new Asset { BuildingId = data.BuildingId, AssetName = data.AssetName, AssetTypeId = data.AssetTypeId, AreaName = data.AreaName, SpaceName = data.SpaceName }, data.OrgId);
            if (assetResult == null)
            {
                int maxAssetId = DataService.ExecuteScalar<int>("SELECT IFNULL(MAX(AssetId), 0) AS AssetId FROM Asset");

                data.AssetId = maxAssetId + 1;
                DataService.ExecuteInsert(new AssetTable
                {
                    AssetId = data.AssetId,
                    AssetName = data.AssetName,
                    BuildingId = data.BuildingId,
                    AssetTypeId = data.AssetTypeId,
                    AreaName = data.AreaName,
                    SpaceName = data.SpaceName,
                    OrgId = data.OrgId
                });
                var entityType = DataService.ExecuteScalar<string>($"Select EntityType From Map_Entity WHERE BuildingId = {data.BuildingId}");

                DataService.ExecuteInsert(new MapEntity
                {
                    SiteId = data.SiteId,
                    BuildingId = data.BuildingId,
                    AssetId = data.AssetId,
                    EntityType = string.IsNullOrEmpty(entityType) ? "A" : entityType
                });
            }

            // A non-zero data.AssetId takes precedence over the matched asset. When it is 0, an
            // asset must have been matched, because the insert branch sets data.AssetId to at
            // least 1.
            UpdateSampleAssetById(data.AssetId == 0 ? assetResult.AssetId : data.AssetId, sampleId, isCollected);
            return data;
        }

        /// <summary>
        /// EntityId of a Map_Entity row linking this building and site.
        /// </summary>
        public static int IsCheckMapEntity(int BuildingId, int SiteId)
        {
            return DataService.ExecuteScalar<int>($"SELECT EntityId FROM Map_Entity  WHERE BuildingId = {BuildingId} AND SiteId = {SiteId} ");
        }

        /// <summary>
        /// JobId of the job with this reference.
        /// </summary>
        public static int JobRefCheck(string JobRef)
        {
            return DataService.ExecuteScalar<int>($"SELECT JobId FROM Job  WHERE JobRef = '{JobRef?.OverrideSingleQuote()}' ");
        }
    }
}
