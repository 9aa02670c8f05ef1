/*
 * Builds the asset and task lists that the screens read, through joined SQL queries over Asset,
 * Building, Area, Space, Type, Site and Map_Entity. An asset appears only when it has a Map_Entity
 * row, because that table links assets to their tasks. GetAssetDetailList is the shared asset
 * query: the by-id, by-barcode and request views append a WHERE clause or an extra join to it. The
 * completed-task queries leave out any task that already has a signature, and the LVM variant also
 * leaves out tasks named in no-access records. The file also holds small building-coordinate,
 * barcode and request lookups.
 */
using Eldavel.Mobile.Data;
using Eldavel.Mobile.Shared.Models.LMV;
using Eldavel.Mobile.Shared.Models.SharedLmvTM;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Eldavel.Mobile.Shared.Data.SharedLmvTM
{
    public static class AssetsData
    {
        /// <summary>
        /// Passing an empty string adds nothing to the base query, so this returns every mapped
        /// asset.
        /// </summary>
        public static List<AssetRecord> AssetDetailList 
        { 
            get { 
                return GetAssetDetailList(""); 
            } 
        }

        /// <summary>
        /// queryAppend goes after the last join, so it may be a WHERE clause or a further join; a
        /// null or empty value leaves the base query unchanged.
        /// </summary>
        public static List<AssetRecord> GetAssetDetailList(string queryAppend)
        {
            string query = @"SELECT S.SiteID, A.AssetAreaID, B.BuildingID, A.AssetID, A.Name AssetName, AAT.AssetTypeName AssetType, IFNULL(AAS.AssetSpaceName, 'Unknown Space') Space, A.Barcode, TTC.Counter Asset, S.SiteName Site, B.BuildingName Building, AA.AssetAreaName Area, A.AssetStatusID Health, AAT.OrgID ";

            query += "FROM Asset A ";
            query += "INNER JOIN Building B ON A.BuildingID = B.BuildingID ";
            query += "INNER JOIN Asset_Area AA ON A.AssetAreaID = AA.AssetAreaId ";
            query += "LEFT JOIN Asset_Space AAS ON A.AssetSpaceID = AAS.AssetSpaceID ";
            query += "INNER JOIN Asset_Type AAT ON A.AssetTypeID = AAT.AssetTypeID ";
            query += "INNER JOIN Site S ON B.SiteID = S.SiteID ";
            // This inner join drops assets with no Map_Entity row and gives one output row for
            // each mapping row.
            query += "INNER JOIN Map_Entity ME ON ME.AssetID = A.AssetID ";
            // Counts each entity's tasks whose status is neither 2 nor 3. For tasks in statuses 1,
            // 2 and 4 the count is 2; an entity with no such tasks gets a null count.
            query += "LEFT JOIN (SELECT EntityID, COUNT(*) AS Counter FROM Task T WHERE T.TaskStatusID != 2 AND T.TaskStatusID != 3 GROUP BY EntityID) AS TTC ON TTC.EntityID = ME.EntityID";

            if (!queryAppend.IsNullOrEmpty())
            {
                query += $" {queryAppend}";
            }
            var data = DataService.ExecuteQuery<AssetRecord>(query);

            // A null result becomes an empty list, so callers never receive null.
            if (data == null)
                data = new List<AssetRecord>();

            return data;
        }

        public static AssetRecord GetAssetDetailById(int assetID)
        {
            // Returns the first matching row, or null when no mapped asset has this id.
            return GetAssetDetailList($"WHERE A.assetID ={assetID}").FirstOrDefault();
        }


        /// <summary>
        /// Returns one row per open task (status neither 2 nor 3) on a mapped asset, so an asset
        /// with several open tasks appears several times.
        /// </summary>
        public static List<TaskRecord> TaskDetails
        {
            get
            {
                StringBuilder query = new StringBuilder();
                query.Append(@"SELECT S.SiteID, A.AssetAreaID, B.BuildingID, A.AssetID, AAT.AssetTypeID, A.Name AssetName, AAT.AssetTypeName AssetType, IFNULL(AAS.AssetSpaceName, 'Unknown Space') Space,
                                                      A.Barcode, t.TaskID, t.TaskPlanTitle, t.DueDate DueDateText, t.AttemptCount, S.SiteName Site, B.BuildingName Building, AA.AssetAreaName Area, A.AssetStatusID Health, AAT.OrgID ");
                query.Append("FROM Asset A ");
                query.Append("INNER JOIN Building B ON A.BuildingID = B.BuildingID ");
                query.Append("INNER JOIN Asset_Area AA ON A.AssetAreaID = AA.AssetAreaId ");
                query.Append("LEFT JOIN Asset_Space AAS ON A.AssetSpaceID = AAS.AssetSpaceID ");
                query.Append("INNER JOIN Asset_Type AAT ON A.AssetTypeID = AAT.AssetTypeID ");
                query.Append("INNER JOIN Site S ON B.SiteID = S.SiteID ");
                query.Append("INNER JOIN Map_Entity ME ON ME.AssetID = A.AssetID ");
                query.Append("INNER JOIN Task T ON T.EntityID = ME.EntityID ");
                query.Append("WHERE T.TaskStatusID != 2 AND T.TaskStatusID != 3 ");

                var data = DataService.ExecuteQuery<TaskRecord>(query.ToString());
                if (data == null)
                    data = new List<TaskRecord>();

                return data;
            }
        }

        /// <summary>
        /// Gathers the Tag of each no-access row marked MarkNoAccess and excludes those task ids.
        /// For example, tags "4,5" and "9" build " 4,5, 9,", which is trimmed to " 4,5, 9" and
        /// normalised by ToIdList to "4,5,9".
        /// </summary>
        public static List<TaskRecord> CompletedTaskDetailListsLVM()
        {
            var query = "SELECT * FROM Task_NoAccess WHERE MarkNoAccess = 1";
            var noAccessTasks = DataService.ExecuteQuery<TaskNoAccess>(query);

            StringBuilder taskIds = new StringBuilder();

            string tids = string.Empty;

            if (noAccessTasks != null)
            {
                foreach (var noAccess in noAccessTasks)
                {
                    taskIds.Append($" {noAccess.Tag},");
                }
                tids = taskIds.ToString();
                // Removes the trailing comma; when no rows exist the string stays empty and no
                // exclusion is added.
                if (tids.Length > 0)
                    tids = tids.Substring(0, tids.Length - 1);

            }
            // Passing true leaves the TaskSignatures check out of the signature exclusion.
            return CompletedTaskDetailListsTM(tids, true);
        }

        public static List<TaskRecord> CompletedTaskDetailListsTM()
        {
            return CompletedTaskDetailListsTM(null, false);
        }

        /// <summary>
        /// Lists tasks in status 2 or 3 that appear in no signature table and, when taskIds is
        /// given, not in that list either.
        /// </summary>
        public static List<TaskRecord> CompletedTaskDetailListsTM(string taskIds, bool isLvm)
        {
        	StringBuilder query = new StringBuilder();

        	query.Append(@"SELECT S.SiteID, A.AssetAreaID, B.BuildingID, A.AssetID, A.Name AssetName, AAT.AssetTypeName AssetType, IFNULL(AAS.AssetSpaceName, 'Unknown Space') Space,
                                                      A.Barcode, t.TaskID, t.TaskPlanTitle, t.DueDate DueDateText, S.SiteName Site, B.BuildingName Building, AA.AssetAreaName Area, A.AssetStatusID Health, AAT.OrgID ");
            query.Append("FROM Asset A ");
            query.Append("INNER JOIN Building B ON A.BuildingID = B.BuildingID ");
            query.Append("INNER JOIN Asset_Area AA ON A.AssetAreaID = AA.AssetAreaId ");
            query.Append("LEFT JOIN Asset_Space AAS ON A.AssetSpaceID = AAS.AssetSpaceID ");
            query.Append("INNER JOIN Asset_Type AAT ON A.AssetTypeID = AAT.AssetTypeID ");
            query.Append("INNER JOIN Site S ON B.SiteID = S.SiteID ");
            query.Append("INNER JOIN Map_Entity ME ON ME.AssetID = A.AssetID ");
            query.Append("INNER JOIN Task T ON T.EntityID = ME.EntityID ");
            // The NOT IN subquery is built in parts: the UNION with TaskSignatures is added only
            // when isLvm is false, and the closing parenthesis follows Map_Signature_Task.
            query.Append("WHERE TaskID NOT IN (");

            if (!isLvm)
            {
                query.Append("SELECT TaskID FROM TaskSignatures UNION ");
            }
            query.Append($"SELECT TaskID FROM Map_Signature_Task) ");
            query.Append("AND (T.TaskStatusID = 2 OR T.TaskStatusID = 3) ");
            // An empty normalised list skips this clause, so a null or blank taskIds excludes
            // nothing.
            var idList = ToIdList(taskIds);
            if (!string.IsNullOrEmpty(idList))
            {
                query.Append($"AND TaskID NOT IN ({idList})");
            }

            var data = DataService.ExecuteQuery<TaskRecord>(query.ToString());
            if (data == null)
                data = new List<TaskRecord>();

            return data;
        }

        /// <summary>
        /// Splits on commas, trims each piece, drops empty pieces, and re-prints each one as an
        /// invariant integer. For example, " 7, ,08" becomes "7,8". A piece that is not an integer
        /// makes int.Parse throw, and a value out of Int32 range throws OverflowException.
        /// </summary>
        private static string ToIdList(string ids)
        {
            if (string.IsNullOrWhiteSpace(ids))
                return string.Empty;
            return string.Join(",", ids.Split(',')
                .Select(id => id.Trim())
                .Where(id => id.Length > 0)
                .Select(id => int.Parse(id, NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture)));
        }
        public static void UpdateAsset(Asset asset)
        {
            DataService.ExecuteUpdate(asset);
        }

        public static Asset GetAssetByID(int ID)
        {
            // A missing row yields a new default Asset instead of null.
            Asset data = DataService.ReadByPrimaryId<Asset>(ID);
            if (data == null)
                data = new Asset();
            return data;
        }

        public static int GetEntityIdByAssetId(int assetID)
        {
            // Any exception from the scalar query is turned into 0.
            try
            {
                return DataService.ExecuteScalar<int>($@"SELECT EntityID FROM Map_Entity WHERE AssetID = {assetID};");
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public static List<AssetRecord> GetAssetDetailByBarcode(string barcode, int orgID)
        {
            // Single quotes in the barcode are doubled for the SQL literal, and matches are
            // limited to asset types of the given OrgID.
            return GetAssetDetailList($"WHERE A.Barcode = '{barcode?.Replace("'", "''")}' AND AAT.OrgID = {orgID}");
        }

        public static bool CheckLatLangForBuilding(int assetId)
        {
            // The building is found through the asset's Map_Entity row.
            var query = $"SELECT b.LongLat FROM Building b INNER JOIN Map_Entity me ON b.BuildingID = me.BuildingID AND me.AssetID = {assetId}";
            var longLat = DataService.ExecuteScalar<string>(query);
            // Returns true when the building has no coordinates stored, whether the value is null
            // or empty.
            if (longLat == null) return true;
            return longLat.IsNullOrEmpty();
        }

        public static void UpdateLongLatForBuilding(string longlat, int assetId)
        {
            // The subquery takes a single BuildingID from the asset's Map_Entity rows through
            // LIMIT 1.
            var query = $"UPDATE Building SET Longlat = '{longlat?.Replace("'", "''")}' WHERE BuildingID = (SELECT BuildingID FROM Map_Entity WHERE AssetID = {assetId} LIMIT 1)";
            DataService.ExecuteNonQuery(query);
        }

        public static bool CheckAssetBarcodeExist(string barcode, int buildingId)
        {
            var query = $"SELECT COUNT(*) FROM Asset a INNER JOIN Building b ON b.BuildingID = a.BuildingID WHERE a.Barcode = '{barcode?.Replace("'", "''")}' AND a.BuildingID = {buildingId}";
            // True when at least one asset in this building already has the barcode.
            return DataService.ExecuteScalar<int>(query) > 0;

        }

        public static AssetRequest AssetRequestByAssetId(int assetId)
        {
            var query = $"SELECT * FROM Asset_Request WHERE AssetID = {assetId}";
            return DataService.ExecuteQuery<AssetRequest>(query).FirstOrDefault();
        }

        public static List<AssetRecord> AssetRecordDetails
        {
            get
            {
                // The inner join keeps only assets that have a request row, giving one row for
                // each matching request.
                return GetAssetDetailList("INNER JOIN Asset_Request AR ON AR.AssetID = A.AssetID");
            }
        }

        public static List<AssetRequest> AssetRequestList(int assetId)
        {
            return DataService.ExecuteQuery<AssetRequest>($"SELECT * FROM Asset_Request WHERE AssetID = {assetId}");
        }

    }
}
