/*
 * Data access for completing several tasks at once. It resolves each task's asset and entity,
 * lists the observations mapped to those tasks, links pending photos and notes to tasks, and reads
 * or sets a building's address and coordinates. Photos and notes stored with TaskID and EntityID
 * both 0 are pending. MapPhotosNotes links them to one task without changing them, and
 * UpdatePhotosNotes moves them out of that state. So MapPhotosNotes has to run for every task
 * before UpdatePhotosNotes.
 */
using Eldavel.Mobile.Data;
using Eldavel.Mobile.Models;
using Eldavel.Mobile.Shared.Models;
using Eldavel.Mobile.Shared.Models.SharedLmvTM;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Eldavel.Mobile.Shared.Data.SharedLmvTM
{
    public static class BulkTaskCompletionData
    {
        public static string GetBuidingAddress(int buildingId)
        {
            var query = $"SELECT AddressLine1 FROM Building WHERE BuildingID = {buildingId}";
            return DataService.ExecuteScalar<string>(query);
        }

        public static List<AssetTaskObservation> GetBulkTaskObservationData(int assetTypeId, string taskIds)
        {
            // GROUP BY merges an observation mapped to several of the tasks into one row;
            // observation 7 on tasks 1 and 2 is returned once.
            var query = @"SELECT MTO.ObservationID, Observation, ResponseList, AssetTypeID 
                    FROM Map_TaskObservation MTO
                    INNER JOIN Asset_Observation AO ON MTO.ObservationID = AO.ObservationID
                    WHERE AssetTypeID = {0} AND MTO.TaskID IN ({1}) 
                    GROUP BY MTO.ObservationID, Observation, ResponseList, AssetTypeID ";

            // The asset type id and the normalised id list fill the {0} and {1} placeholders.
            return DataService.ExecuteQuery<AssetTaskObservation>(string.Format(query, assetTypeId, ToIdList(taskIds)));
        }

        /// <summary>
        /// Applies the same normalisation as in AssetsData: trim, drop empty pieces, parse as
        /// invariant integers, then join with commas. Non-numeric input throws.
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

        public static List<BulkTasks> GetTaskAssetId(string taskIds)
        {
            // Returns one row per task and mapping, giving the AssetID and EntityID of that task's
            // entity.
            List<BulkTasks> data = DataService.ExecuteQuery<BulkTasks>(@"
                                    SELECT TaskID, AssetID, me.EntityID
                                    FROM Map_Entity me INNER JOIN Task t
                                    ON t.EntityID = me.EntityID
                                    WHERE TaskID in (" + ToIdList(taskIds) + ")");
            if (data == null)
                data = new List<BulkTasks>();
            return data;

        }
        /// <summary>
        /// For every pending photo and note, adds a Map_Task_Photo or Map_Task_Note row for this
        /// task. The pending rows stay pending, so the next task is linked to the same items.
        /// </summary>
        public static void MapPhotosNotes(int taskId, int entityId)
        {
            var photoIds = DataService.ExecuteQuery<IntCast>(@"SELECT PhotoID AS PropInt
                                 FROM Entity_Photo
                                 WHERE TaskID  = 0 
                                 AND EntityID   = 0");
            if (photoIds == null)
                photoIds = new List<IntCast>();

            var notesIds = DataService.ExecuteQuery<IntCast>(@"SELECT NoteID AS PropInt
                                  FROM  Entity_Note
                                 WHERE TaskID  = 0 
                                 AND EntityID   = 0");
            if (notesIds == null)
                notesIds = new List<IntCast>();

            foreach (var photoId in photoIds?.Select(x => x.PropInt))
            {
                var query = @"INSERT INTO Map_Task_Photo (PhotoId, TaskId, EntityId) VALUES ({0}, {1}, {2})";
                DataService.ExecuteNonQuery(string.Format(query, photoId, taskId, entityId));
            }

            foreach (var noteId in notesIds?.Select(x => x.PropInt))
            {
                var query = @"INSERT INTO Map_Task_Note (NoteId, TaskId, EntityId) VALUES ({0}, {1}, {2})";
                DataService.ExecuteNonQuery(string.Format(query, noteId, taskId, entityId));
            }
        }

        public static void UpdatePhotosNotes()
        {
            // Setting both columns to 1 takes the rows out of the 0/0 pending filter, so later
            // MapPhotosNotes calls no longer see them.
            var queryPhoto = @"UPDATE Entity_Photo SET EntityID = 1, TaskID = 1 WHERE TaskID = 0 AND EntityID = 0";
            DataService.ExecuteNonQuery(queryPhoto);

            var queryNote = @"UPDATE Entity_Note SET EntityID = 1, TaskID = 1 WHERE TaskID = 0 AND EntityID = 0";
            DataService.ExecuteNonQuery(queryNote);
        }

        public static bool CheckLongLatForBuilding(int buildingId)
        {
            var query = $"SELECT LongLat FROM Building WHERE BuildingID = {buildingId}";
            var longLat = DataService.ExecuteScalar<string>(query);
            // Returns true when the building has no stored coordinates, whether the value is null
            // or empty.
            if (longLat == null) return true;
            return longLat.IsNullOrEmpty();
        }

        public static void UpdateLongLatForBuilding(string longlat, int buildingId)
        {
            // Single quotes in the coordinates are doubled so the value stays one SQL literal.
            var query = $"UPDATE Building SET Longlat = '{longlat?.Replace("'", "''")}' WHERE BuildingID = {buildingId}";
            DataService.ExecuteNonQuery(query);
        }

        public static int GetTaskObsId(int observationId, int taskID)
        {
            var query = $"SELECT TaskObsID FROM Map_TaskObservation WHERE TaskID = {taskID} AND ObservationID = {observationId}";
            // Gets the mapping id for this task and observation pair.
            return DataService.ExecuteScalar<int>(query);
        }
    }
}
