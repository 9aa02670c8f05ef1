/*
 * Copies a downloaded batch of tasks, assets, buildings and lookup lists into the local SQLite
 * tables, and builds upload items from the local work: completed asset tasks with their photos,
 * notes, responses, attributes and samples, plus no-access attempts, signatures and asset
 * requests. After an upload, the DeleteUploadItemData overloads remove the uploaded rows and
 * recompute the status of assets that still have tasks, and DeleteAssociatedFiles removes the
 * matching image files under AppSettings.PicturesPath. All state lives in the database reached
 * through DataService and in those files. DeleteAssociatedFiles keeps any file still named by a
 * homeless photo row, so calling it after DeleteUploadItemData lets the files of homeless photos
 * whose rows were just removed be deleted too.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Eldavel.Mobile.Models;
using Eldavel.Mobile.Models.Sync;
using Eldavel.Mobile.Shared;
using Eldavel.Mobile.Shared.Data;
using Eldavel.Mobile.Shared.Data.SharedLmvTM;
using Eldavel.Mobile.Shared.Models;
using Eldavel.Mobile.Shared.Models.LMV;
using Eldavel.Mobile.Shared.Models.SharedLmvTM;
using Eldavel.Mobile.Shared.Sync;

namespace Eldavel.Mobile.Data
{
    /// <summary>
    /// Only the ISyncData members are instance members; they read the same tables the static
    /// methods write, so one instance holds no state of its own.
    /// </summary>
    public class LvmSyncData : ISyncData<object>
    {

        /// <summary>
        /// Rows for tasks, asset mappings, assets, sites and buildings use INSERT OR IGNORE, so a
        /// row already on the device keeps its local values, while lookup lists use INSERT OR
        /// REPLACE, so a repeated key is overwritten by the downloaded copy.
        /// </summary>
        public static void InsertDownloadedData(DownloadLvmItems download)
        {
            // Every task brings its own asset, site and building, so shared buildings are offered
            // once per task and the ignore rule keeps only the first copy.
            foreach (DownloadLvmTask task in download.Tasks)
            {
                // Insert task and MapEntity
                DataService.ExecuteNonQuery($@"INSERT OR IGNORE INTO Task (TaskID, OrgID, EntityID, TaskStatusID, Priority, DueDate, DueTime, TaskPlanTitle, TaskDescription) VALUES ({task.TaskID}, {task.OrgID}, {task.EntityID}, {task.TaskStatusID.DefaultSql()}, {task.Priority.DefaultSql()}, '{task.DueDate}', '{task.DueTime.OverrideSingleQuote()}', '{task.TaskTitle.OverrideSingleQuote()}', '{task.TaskDescription.OverrideSingleQuote()}');");
                // The asset entity is stored as type 'A'; the building entity gets its own 'B' row
                // in the grouping loop below.
                DataService.ExecuteNonQuery($@"INSERT OR IGNORE INTO Map_Entity (EntityID, AssetID, EntityType, BuildingID) VALUES ({task.MappedAssetEntity.EntityID}, {task.MappedAssetEntity.AssetID}, 'A', '{task.MappedAssetEntity.Asset.Building.BuildingID}');");

                // Insert assets
                DataService.ExecuteNonQuery(
                    $@"INSERT OR IGNORE INTO Asset (AssetID, Name, Barcode, BuildingID, AssetTypeID, AssetSpaceID, Description, FurtherComments, Flag, AssetAreaID) VALUES ({task.MappedAssetEntity.Asset.AssetID.DefaultSql()}, '{task.MappedAssetEntity.Asset.AssetName.OverrideSingleQuote().DefaultSql()}', '{task.MappedAssetEntity.Asset.Barcode.OverrideSingleQuote().DefaultSql()}', {task.MappedAssetEntity.Asset.Building.BuildingID.DefaultSql()}, {task.MappedAssetEntity.Asset.AssetTypeID.DefaultSql()}, {task.MappedAssetEntity.Asset.AssetSpaceID.DefaultSql()}, '{task.MappedAssetEntity.Asset.Description.OverrideSingleQuote().DefaultSql()}', '{task.MappedAssetEntity.Asset.FurtherComments.OverrideSingleQuote().DefaultSql()}', {0}, {task.MappedAssetEntity.Asset.AssetAreaID.DefaultSql()});");

                // insert asset site
                DataService.ExecuteNonQuery($@"INSERT OR IGNORE INTO Site (SiteID, SiteName, BuildingID) VALUES ({task.MappedAssetEntity.Asset.Building.Site.SiteID}, '{task.MappedAssetEntity.Asset.Building.Site.SiteName.OverrideSingleQuote()}',{task.MappedAssetEntity.Asset.BuildingID});");

                // insert asset building
                DataService.ExecuteNonQuery($@"INSERT OR IGNORE INTO Building (BuildingID, AddressLine1, AddressLine2, City, Postcode, LongLat, SiteID, BuildingName) VALUES ({task.MappedAssetEntity.Asset.Building.BuildingID}, '{task.MappedAssetEntity.Asset.Building.AddressLine1.OverrideSingleQuote()}', '{task.MappedAssetEntity.Asset.Building.AddressLine2.OverrideSingleQuote()}', '{task.MappedAssetEntity.Asset.Building.City.OverrideSingleQuote()}', '{task.MappedAssetEntity.Asset.Building.Postcode.OverrideSingleQuote()}', '{task.MappedAssetEntity.Asset.Building.LongLat}', {task.MappedAssetEntity.Asset.Building.Site.SiteID}, '{task.MappedAssetEntity.Asset.Building.BuildingName.OverrideSingleQuote()}');");
            }

            // Grouping by the building's entity id writes one 'B' mapping per building even when
            // several tasks share it, and FirstOrDefault never returns null here because a group
            // always has at least one task.
            foreach (var mapBuilding in download.Tasks.AsEnumerable().GroupBy(x => x.MappedAssetEntity.Asset.Building.BuildingEntityID))
            {
                // Insert MapBuilding
                DataService.ExecuteNonQuery($@"INSERT OR IGNORE INTO Map_Entity (EntityID, AssetID, EntityType, BuildingID) VALUES ({mapBuilding.Key}, {0}, 'B', '{mapBuilding.FirstOrDefault().MappedAssetEntity.Asset.Building.BuildingID}');");
            }

            // Insert task map observations
            foreach (var tobs in download.MapTaskObservations)
            {
                // Replace lets a repeated download refresh the task to observation links under the
                // same TaskObsID.
                DataService.ExecuteNonQuery($@"INSERT OR REPLACE INTO Map_TaskObservation (TaskObsID, TaskID, ObservationID) VALUES ({tobs.TaskObsID}, {tobs.TaskID}, {tobs.ObservationID});");
            }

            // Insert asset attribute values
            foreach (var attr in download.AssetAttributeValues)
            {
                // Attribute values arrive as a flat list keyed by AttributeValueID; a repeated id
                // overwrites the earlier row.
                DataService.ExecuteNonQuery($@"INSERT OR REPLACE INTO Asset_AttributeValue (AttributeValueID, AttributeID, AttributeName, AssetID) VALUES ({attr.AttributeValueID}, {attr.AssetAttributeID}, '{attr.AttributeName.OverrideSingleQuote()}', {attr.AssetID});");
            }

            // Insert mapped observations
            foreach (var a in download.AssetObservation)
            {
                // Observations are stored per asset type and org and are later linked to tasks
                // through Map_TaskObservation.
                DataService.ExecuteNonQuery($@"INSERT OR REPLACE INTO Asset_Observation (ObservationID, Observation, ResponseList, AssetTypeID, OrgID) VALUES ({a.ObservationID}, '{a.Observation.OverrideSingleQuote()}', '{a.ResponseList.OverrideSingleQuote()}', {a.AssetTypeID}, {a.OrgID});");
            }

            // Insert org lookup
            foreach (var o in download.OrgLookups)
            {
                // Org lookup rows are replaced wholesale on each download.
                DataService.ExecuteNonQuery($@"INSERT OR REPLACE INTO Org (OrgID, CompanyName, Address, Postcode, Country) VALUES ({o.OrgID}, '{o.CompanyName.OverrideSingleQuote()}', '{o.Address.OverrideSingleQuote()}', '{o.PostCode.OverrideSingleQuote()}', '{o.Country.OverrideSingleQuote()}');");
            }

            // Insert sys_DocumentType
            foreach (var d in download.SysDocumentType)
            {
                // Document types are plain lookup rows keyed by DocumentTypeID.
                DataService.ExecuteNonQuery($@"INSERT OR REPLACE INTO sys_DocumentType (DocumentTypeID, DocumentTypeName, DocumentCategoryID) VALUES ({d.DocumentTypeID}, '{d.DocumentTypeName.OverrideSingleQuote()}', {d.DocumentCategoryID});");
            }

            // Insert Entity_Schematic
            foreach (var e in download.EntitySchematic)
            {
                // Schematic names are stored per org.
                DataService.ExecuteNonQuery($@"INSERT OR REPLACE INTO Entity_Schematic (EntitySchematicID, EntitySchematicName, OrgID) VALUES ({e.EntitySchematicID}, '{e.EntitySchematicName.OverrideSingleQuote()}', {e.OrgID});");
            }

            //Insert Sys_NoAccessReasons
            foreach (var item in download.NoAccessReason)
            {
                // These reasons are plain lookup rows keyed by ReasonID.
                DataService.ExecuteNonQuery($"INSERT OR REPLACE INTO Sys_NoAccessReasons (ReasonID, ReasonDescription) VALUES ({item.ReasonID}, '{item.ReasonDescription.OverrideSingleQuote()}');");
            }

            //Insert Asset_Space
            foreach (var item in download.AssetSpace)
            {
                // Spaces carry both their org and their area so they can be filtered by either.
                DataService.ExecuteNonQuery($"INSERT OR REPLACE INTO Asset_Space (AssetSpaceID, AssetSpaceName, OrgID, AssetAreaID) VALUES ({item.AssetSpaceID}, '{item.AssetSpaceName.OverrideSingleQuote()}',{item.OrgID}, {item.AssetAreaID});");
            }

            //Insert AssetSample
            foreach (var item in download.AssetSample)
            {
                // Sample dates are written as quoted text exactly as the download formats them.
                DataService.ExecuteNonQuery($"INSERT OR REPLACE INTO Asset_Sample (SampleID, AnalysisTypeID, AssetID, SampleResultID, DateOfResult, DateofSample) VALUES ({item.SampleID}, {item.AnalysisTypeID},{item.AssetID}, {item.SampleResultID}, '{item.DateOfResult}','{item.DateOfSample}');");
            }

            //Insert AssetType
            foreach (var item in download.AssetType)
            {
                // The category name is stored beside its id on each type row.
                DataService.ExecuteNonQuery($"INSERT OR REPLACE INTO Asset_Type (AssetTypeID, AssetTypeName, OrgID, AssetCategoryName, AssetCategoryID) VALUES ({item.AssetTypeID}, '{item.AssetTypeName.OverrideSingleQuote()}',{item.OrgID}, '{item.AssetCategoryName.OverrideSingleQuote()}', {item.AssetCategoryID});");
            }

            //Insert AssetArea
            foreach (var item in download.AssetArea)
            {
                // Areas are tied to a building and an org.
                DataService.ExecuteNonQuery($"INSERT OR REPLACE INTO Asset_Area (AssetAreaID, AssetAreaName, BuildingID, OrgID) VALUES ({item.AssetAreaID}, '{item.AssetAreaName.OverrideSingleQuote()}', {item.BuildingID},{item.OrgID});");
            }
            //Insert sys_MatrixType
            foreach (var item in download.SysMatrixTypes)
            {
                // The boolean flag is stored as 1 or 0 because the column takes an integer.
                DataService.ExecuteNonQuery($"INSERT OR REPLACE INTO sys_MatrixType (MatrixTypeId, MatrixType, IsDefaultMatrixType) VALUES ({item.MatrixTypeId}, '{item.MatrixType.OverrideSingleQuote()}', {(item.IsDefault ? 1 : 0)});");
            }
        }

        /// <summary>
        /// Anything pending counts: an asset request, a no-access row or a task with a Completed
        /// value; a null query result is treated as nothing pending.
        /// </summary>
        public bool HasPendingUploads()
        {
            // UNION merges the three id lists, so ids shared between tables count once, which does
            // not change the greater than zero test.
            var unsynced = DataService.ExecuteQuery<int>("SELECT AssetRequestID FROM Asset_Request UNION SELECT NoAccessID FROM Task_NoAccess UNION SELECT TaskID FROM Task WHERE Completed IS NOT NULL");
            if (unsynced == null) return false;
            return unsynced.Count() > 0;
        }

        /// <summary>
        /// A task counts as an incomplete audit when it has been started but not completed.
        /// </summary>
        public bool HasIncompleteAudit()
        {
            // COUNT always yields one row, so the scalar is zero rather than missing when no task
            // matches.
            var incomplete = DataService.ExecuteScalar<int>("SELECT COUNT(TaskID) FROM Task WHERE Started IS NOT NULL AND Completed IS NULL;");
            return incomplete > 0;
        }

        public static int[] GetTaskIds()
        {
            // A null query result becomes an empty array, so callers can iterate without a null
            // check.
            return DataService.ExecuteQuery<TaskTable>("SELECT * FROM Task")?.Select(x => x.TaskID)?.ToArray() ?? new int[0];
        }

        /// <summary>
        /// Passes the id to GetUploadData, which then loads that single asset task whatever its
        /// completion state and skips no-access attempts; null comes back when nothing is found.
        /// </summary>
        public object GetUploadItem(int id)
        {
            return GetUploadData(id).FirstOrDefault();
        }

        /// <summary>
        /// Recomputed on every read from the current tables, so two reads can differ if tasks are
        /// completed in between.
        /// </summary>
        public List<object> UploadItems
        {
            get { return GetUploadData(); }
        }

        /// <summary>
        /// Removes one task with its responses and observation links, then recomputes the status of
        /// the asset the task belonged to.
        /// </summary>
        public static void DeleteUploadItemData(int taskId)
        {
            // The asset id is read before the Task row is deleted, because the join needs that
            // row; an id of 0 skips the status update.
            int assetID = DataService.ExecuteQuery<IntCast>($@"SELECT AssetID AS PropInt FROM Map_Entity ME JOIN Task T ON ME.EntityID = T.EntityID AND T.TaskID = {taskId};")?[0].PropInt ?? 0;
            // Responses go first because the subquery finds them through Map_TaskObservation,
            // which the next statement clears.
            DataService.ExecuteNonQuery($@"DELETE FROM Asset_Response WHERE TaskObsID IN ( SELECT TaskObsID FROM Map_TaskObservation WHERE TaskID = {taskId} );");
            DataService.ExecuteNonQuery($@"DELETE FROM Map_TaskObservation WHERE TaskID = {taskId} ");
            DataService.ExecuteNonQuery($@"DELETE FROM Task WHERE TaskID = {taskId};");
            if (assetID != 0)
            {
               var tasks = AssetTask.GetTasks(assetID);
                // With no tasks left on the asset its status falls back to NotStarted.
                int status = (int)Models.TaskStatus.NotStarted;
                if (tasks.Count != 0)
                {
                    status = DetermineTaskStatus(tasks);
                }
                
                var assetupdate = AssetsData.GetAssetByID(assetID);
                if (assetupdate != null)
                {
                    assetupdate.AssetStatusID = status;
                    AssetsData.UpdateAsset(assetupdate);
                }
            }
        }

        /// <summary>
        /// Undoes each part of an uploaded item in turn: attempts, signatures, asset requests, then
        /// the task with its associated tasks and, when nothing else uses them, its asset and
        /// building.
        /// </summary>
        public static void DeleteUploadItemData(UploadLvmItem item)
        {
            if (item.Attempts != null)
            {
                foreach (Attempts attempt in item.Attempts)
                {
                    DataService.ExecuteNonQuery($@"DELETE FROM Task_NoAccess WHERE NoAccessId = {attempt.NoAccessID} ");
                    DataService.ExecuteNonQuery($@"DELETE FROM Map_Task_NoAccess WHERE NoAccessId = {attempt.NoAccessID};");
                    // Tag is spliced into IN (...) as a list of task ids; the entity ids are read
                    // here, before any of those tasks are deleted, so the loop below can still
                    // find them.
                    var taskEntityIds = DataService.ExecuteQuery<IntCast>("SELECT EntityID AS PropInt FROM Task WHERE TaskID IN (" + attempt.Tag + ");");

                    // A no-access mark removes the tasks themselves; otherwise the attempt only
                    // rolls back the AttemptCount of each listed task.
                    if (attempt.MarkNoAccess)
                    {
                        // Attempt photos are stored with the NoAccessID in the TaskID column, as
                        // FormateAttempts reads them, and entity photos with TaskID 0 go too.
                        DataService.ExecuteNonQuery($@"DELETE FROM Entity_Photo WHERE EntityID = {attempt.EntityID} AND (TaskID = {attempt.NoAccessID} OR TaskID = 0 ) ;");
                        DataService.ExecuteNonQuery($@"DELETE FROM Map_TaskObservation WHERE TaskID IN (" + attempt.Tag + ");");
                        DataService.ExecuteNonQuery($@"DELETE FROM Task WHERE TaskID IN (" + attempt.Tag + ");");

                        // A null query result becomes an empty array, so no entity is visited.
                        foreach (int taskEntityId in taskEntityIds?.Select(x => x.PropInt)?.ToArray() ?? new int[0])
                        {
                            MapEntity me = DataService.ExecuteQuery<MapEntity>($@"Select EntityID, BuildingID, AssetID, EntityType FROM Map_Entity WHERE EntityID = {taskEntityId}")?.FirstOrDefault();
                            if (me != null)
                            {
                                // With no task left on the entity, its asset and mapping are
                                // removed; otherwise the asset's status is recomputed from the
                                // remaining tasks.
                                int taskCount = DataService.ExecuteScalar<int>($@"SELECT COUNT(*) FROM Task WHERE EntityID = {taskEntityId}");
                                if (taskCount == 0)
                                {
                                    DataService.ExecuteNonQuery($@"DELETE FROM Asset WHERE AssetID = {me.AssetID};");
                                    DataService.ExecuteNonQuery($@"DELETE FROM Map_Entity WHERE EntityID = {taskEntityId};");
                                    // The building is removed only once no asset refers to it,
                                    // together with the mapping row of the attempt's entity.
                                    int assetCount = DataService.ExecuteScalar<int>($@"SELECT COUNT(BuildingID) FROM Asset WHERE BuildingID = {me.BuildingID};");
                                    if (assetCount == 0)
                                    {
                                        DataService.ExecuteNonQuery($@"DELETE FROM Building WHERE BuildingID = {me.BuildingID};");
                                        DataService.ExecuteNonQuery($@"DELETE FROM Map_Entity WHERE EntityID = {attempt.EntityID};");
                                    }
                                }
                                else
                                {
                                    UpdateAsset(me.AssetID);
                                }
                            }
                        }
                    }
                    else
                    {
                        // The != 0 guard keeps a count of zero at zero; a count of 3 becomes 2.
                        DataService.ExecuteNonQuery($@"UPDATE Task SET AttemptCount = AttemptCount - 1 WHERE AttemptCount != 0 AND TaskID IN (" + attempt.Tag + ");");
                    }
                }
            }

            // GetUploadData attaches every stored signature, so after upload each one and its task
            // mappings are removed.
            if (item.Signatures != null)
            {
                foreach (Signatures signature in item.Signatures)
                {
                    DataService.ExecuteNonQuery($@"DELETE FROM Signature WHERE SignatureID = {signature.SignatureID} ");
                    DataService.ExecuteNonQuery($@"DELETE FROM Map_Signature_Task WHERE SignatureID = {signature.SignatureID};");
                }
            }

            if (item.AssetRequests != null)
            {
                // Each uploaded request is removed by its own id; requests stored after the item
                // was built stay.
                foreach (AssetRequest request in item.AssetRequests)
                {
                    DataService.ExecuteNonQuery($@"DELETE FROM Asset_Request WHERE AssetRequestID = {request.AssetRequestID}");
                }
            }

            if (item.Task != null)
            {
                // Removing these mappings first lets the homeless cleanup below see which shared
                // photos and notes are no longer mapped to any task.
                DataService.ExecuteNonQuery($@"DELETE FROM Map_Task_Photo WHERE TaskId = {item.Task.TaskID} AND EntityId = {item.Task.Asset.EntityID}");
                DataService.ExecuteNonQuery($@"DELETE FROM Map_Task_Note WHERE TaskId = {item.Task.TaskID} AND EntityId = {item.Task.Asset.EntityID}");

                DataService.ExecuteNonQuery($@"DELETE FROM Entity_Photo WHERE EntityID = {item.Task.Asset.EntityID} AND (TaskID = {item.Task.TaskID} OR TaskID = 0 ) ;");
                DataService.ExecuteNonQuery($@"DELETE FROM Entity_Attachment WHERE EntityID = {item.Task.Asset.EntityID};");
                DataService.ExecuteNonQuery($@"DELETE FROM Entity_NoAccess WHERE EntityID = {item.Task.Asset.EntityID};");
                DataService.ExecuteNonQuery($@"DELETE FROM Entity_Note WHERE EntityID = {item.Task.Asset.EntityID} AND (TaskID = {item.Task.TaskID} OR TaskID = 0 ) ;");
                // Attribute values and samples are cleared for the whole asset, not only for this
                // task.
                DataService.ExecuteNonQuery($@"DELETE FROM Asset_AttributeValue WHERE AssetID = {item.Task.Asset.AssetID};");
                DataService.ExecuteNonQuery($@"DELETE FROM Asset_Sample WHERE AssetID = {item.Task.Asset.AssetID};");
                // Responses are deleted before Map_TaskObservation because the subquery finds them
                // through that table.
                DataService.ExecuteNonQuery($@"DELETE FROM Asset_Response WHERE TaskObsID IN (SELECT TaskObsID FROM Map_TaskObservation WHERE TaskID = {item.Task.TaskID});");
                DataService.ExecuteNonQuery($@"DELETE FROM Map_TaskObservation WHERE TaskID = {item.Task.TaskID} ");
                DataService.ExecuteNonQuery($@"DELETE FROM Task WHERE TaskID = {item.Task.TaskID};");

                // GetUploadData always sets AssociatedTasks to an array, so this loop expects
                // items built there; each linked task is cleared the same way as the main task.
                foreach (UploadTaskItem linkedTask in item.Task.AssociatedTasks)
                {
                    DataService.ExecuteNonQuery($@"DELETE FROM Map_Task_Photo WHERE TaskId = {linkedTask.TaskID} AND EntityId = {item.Task.Asset.EntityID}");
                    DataService.ExecuteNonQuery($@"DELETE FROM Map_Task_Note WHERE TaskId = {linkedTask.TaskID} AND EntityId = {item.Task.Asset.EntityID}");
                    DataService.ExecuteNonQuery($@"DELETE FROM Entity_Note WHERE EntityID = {item.Task.Asset.EntityID} AND (TaskID = {linkedTask.TaskID} OR TaskID = 0 ) ;");
                    DataService.ExecuteNonQuery($@"DELETE FROM Entity_Photo WHERE EntityID = {item.Task.Asset.EntityID} AND (TaskID = {linkedTask.TaskID} OR TaskID = 0 ) ;");
                    DataService.ExecuteNonQuery($@"DELETE FROM Asset_Response WHERE TaskObsID IN (SELECT TaskObsID FROM Map_TaskObservation WHERE TaskID = {linkedTask.TaskID});");
                    DataService.ExecuteNonQuery($@"DELETE FROM Map_TaskObservation WHERE TaskID = {linkedTask.TaskID} ");
                    DataService.ExecuteNonQuery($@"DELETE FROM Task WHERE TaskID = {linkedTask.TaskID};");
                }

                // Homeless photos and notes are removed only once no task maps them any more, so those of tasks not yet uploaded stay
                DataService.ExecuteNonQuery($@"DELETE FROM Entity_Photo WHERE EntityID = 1 AND TaskID = 1 AND PhotoID NOT IN (SELECT PhotoId FROM Map_Task_Photo)");
                // Runs after the Map_Task_Note deletions above, so a shared note that was mapped
                // only to the tasks just removed has no mapping left and is deleted.
                DataService.ExecuteNonQuery($@"DELETE FROM Entity_Note WHERE EntityID = 1 AND TaskID = 1 AND NoteID NOT IN (SELECT NoteId FROM Map_Task_Note)");

                // GetUploadData copies the task's EntityID onto the asset, so this count and the
                // Map_Entity delete below refer to the same entity.
                int count = DataService.ExecuteScalar<int>($@"SELECT COUNT(*) FROM Task WHERE EntityID = {item.Task.EntityID}");
                if (count == 0)
                {
                    DataService.ExecuteNonQuery($@"DELETE FROM Asset WHERE AssetID = {item.Task.Asset.AssetID};");
                    DataService.ExecuteNonQuery($@"DELETE FROM Map_Entity WHERE EntityID = {item.Task.Asset.EntityID};");
                    // The building is dropped only when no other asset still points at it.
                    int assetCount = DataService.ExecuteScalar<int>($@"SELECT COUNT(BuildingID) FROM Asset WHERE BuildingID = {item.Task.Asset.BuildingID};");
                    if (assetCount == 0)
                    {
                        DataService.ExecuteNonQuery($@"DELETE FROM Building WHERE BuildingID = {item.Task.Asset.BuildingID};");
                    }
                }
                else
                {
                    // Other tasks remain on the entity, so the asset stays and its status is
                    // recomputed from them.
                    UpdateAsset(item.Task.AssetID);
                }
            }
        }

        /// <summary>
        /// Sets the asset's AssetStatusID from its remaining tasks, falling back to NotStarted when
        /// there are none; nothing happens if the asset row is missing.
        /// </summary>
        public static void UpdateAsset(int assetId)
        {
            var tasks = AssetTask.GetTasks(assetId);
            int status = (int)Models.TaskStatus.NotStarted;
            if (tasks.Count != 0)
            {
                status = DetermineTaskStatus(tasks);
            }

            var assetupdate = AssetsData.GetAssetByID(assetId);
            if (assetupdate != null)
            {
                assetupdate.AssetStatusID = status;
                AssetsData.UpdateAsset(assetupdate);
            }
        }

        /// <summary>
        /// Deletes the image files named by an uploaded item; database rows are left to
        /// DeleteUploadItemData.
        /// </summary>
        public static void DeleteAssociatedFiles(UploadLvmItem item)
        {
            if (item.Task != null)
            {
                // Files of homeless photos still mapped to a task not yet uploaded are kept
                var keptPhotos = DataService.ExecuteQuery<UploadEntityPhoto>("SELECT ImageFileName AS ImageName FROM Entity_Photo WHERE EntityID = 1 AND TaskID = 1")?.Select(x => x.ImageName).ToList() ?? new List<string>();
                // Asset photos include the homeless photos that FormatePhoto added, so a name
                // still listed in the homeless rows is skipped to keep the file for tasks not yet
                // uploaded.
                foreach (UploadEntityPhoto photo in item.Task.Asset.Photos)
                { 
                    if (keptPhotos.Contains(photo.ImageName)) continue;
                    // Any file error is swallowed so one missing or locked file does not stop the
                    // remaining deletions.
                    try { File.Delete(Path.Combine(AppSettings.PicturesPath, photo.ImageName)); } catch { }
                }
            }

            if (item.Attempts != null)
            {
                foreach (Attempts attempt in item.Attempts)
                {
                    // FormateAttempts always sets Photos to an array, so attempts built by
                    // GetUploadData can be iterated without a null check.
                    foreach (UploadEntityPhoto photo in attempt.Photos)
                    {
                        try { File.Delete(Path.Combine(AppSettings.PicturesPath, photo.ImageName)); } catch { }
                    }
                }
            }


        }

        /// <summary>
        /// Drops photos whose content is null or empty; the caller counts how many went missing
        /// from the length difference.
        /// </summary>
        private static UploadEntityPhoto[] CleanPhotos(UploadEntityPhoto[] photos)
        {
            var remove = new List<int>();
            for (var i = 0; i < photos.Length; i++)
            {
                if (photos[i].ImageContent == null || photos[i].ImageContent.Length == 0)
                    remove.Add(i);
            }
            // Indexes are removed highest first so each removal leaves the earlier indexes valid:
            // for content [empty, x, empty], indexes 2 then 0 go and only x remains.
            foreach (var item in remove.AsEnumerable().Reverse())
            {
                photos = photos.RemoveAt(item);
            }
            return photos;
        }

        /// <summary>
        /// With taskId 0 it collects every completed asset task together with unsynced attempts;
        /// with a task id it loads only that task and leaves attempts empty. Signatures and asset
        /// requests are read in both cases.
        /// </summary>
        private static List<object> GetUploadData(int taskId = 0)
        {
            List<object> returnItems = new List<object>();

            // Get completed tasks
            var tasks = DataService.ExecuteQuery<UploadLvmTaskItem>(
                $@"SELECT t.TaskID, t.TaskStatusID, t.EntityID, t.Started, t.Completed, t.CompletionComment AS CompletionComments, me.AssetID, (SELECT COUNT(t1.TaskId) FROM Task t1 WHERE t1.EntityId = t.EntityID AND t1.taskid IS NOT t.taskid) AS Associated,(SELECT COUNT(t1.TaskId) FROM Task t1 WHERE t1.EntityId = t.EntityID AND Completed IS NULL and t1.taskid is not t.taskid) AS AssociatedNotComplete FROM Task t JOIN Map_Entity me ON me.EntityID = t.EntityID WHERE {(taskId != 0 ? "t.TaskID=" + taskId : "t.Completed IS NOT NULL")} AND EntityType = 'A';");

            var attempts = new List<Attempts>();
            // Attempts are read only for the full upload, and only those still marked IsSynced =
            // 0.
            if (taskId == 0)
            {
                attempts = DataService.ExecuteQuery<Attempts>($@"SELECT NoAccessID, EntityID, ReasonID, TimeStamp, Comment, Tag, MarkNoAccess, SignatureBase, SignedPerson FROM Task_NoAccess WHERE IsSynced = 0");
            }

            if (attempts != null && attempts.Count != 0)
            {
                FormateAttempts(attempts);
            }

            var signatures = DataService.ExecuteQuery<Signatures>($@"SELECT SignatureID, SignatureBase, SignedPerson, SignedDatetime FROM Signature");
            if (signatures != null && signatures.Count != 0)
            {
                FormateSignature(signatures);
            }

            var assetRequests = DataService.ExecuteQuery<AssetRequest>($@"SELECT AssetRequestID, AssetID, Barcode, RequestedDatetime FROM Asset_Request");

            // Without tasks, attempts and requests go together in one item when both exist, else
            // in one item each; signatures are attached only on the path where at least one task
            // item exists.
            if (tasks == null || tasks.Count == 0)
            {
                if (attempts != null && attempts.Count != 0 && assetRequests != null && assetRequests.Count != 0)
                {
                    returnItems.Add(new UploadLvmItem { Attempts = attempts.ToArray(), AssetRequests = assetRequests.ToArray() });
                }
                else
                {
                    if (attempts != null && attempts.Count != 0)
                    {
                        returnItems.Add(new UploadLvmItem { Attempts = attempts.ToArray() });
                    }
                    if (assetRequests != null && assetRequests.Count != 0)
                    {
                        returnItems.Add(new UploadLvmItem { AssetRequests = assetRequests.ToArray() });
                    }
                }
                return returnItems;
            }

            // Tasks on the same entity are sent as one item: for completed tasks 5 and 7 on entity
            // 30, task 5 makes an item listing 7 as associated, and 7 is then skipped as already
            // in the list.
            foreach (UploadLvmTaskItem task in tasks)
            {
                if (AlreadyInList(returnItems, task.TaskID))
                    continue;

                // Only completed tasks on the same entity, other than this one, are grouped with
                // it.
                var associatedTasks = DataService.ExecuteQuery<UploadTaskItem>($@"SELECT t1.TaskId, TaskStatusId, EntityId, Started, Completed, CompletionComment AS CompletionComments FROM Task t1 WHERE t1.Completed IS NOT NULL AND t1.EntityId = {task.EntityID} AND t1.taskid IS NOT {task.TaskID}");
                task.AssociatedTasks = associatedTasks != null ? associatedTasks.ToArray() : new UploadTaskItem[0];

                var asset = DataService.ExecuteQuery<UploadAsset>($@"SELECT a.AssetID, b.BuildingID, a.AssetTypeID, a.Barcode, a.Description, a.Name, a.FurtherComments, a.AssetAreaID, b.LongLat FROM Asset a INNER JOIN Building b ON a.BuildingID = b.BuildingID WHERE AssetID = {task.AssetID}")?.FirstOrDefault();
                asset.EntityID = task.EntityID;
                // A FurtherComments value stored as the text "null" is sent as a real null.
                if (asset.FurtherComments == "null")
                {
                    asset.FurtherComments = null;
                }

                // Feeds the IN (...) filters of the queries below, for example "5 ,7" for task 5
                // with associated task 7.
                var taskIDs = TaskIDs(task); // ie 1,2,3 etc



                // Photos stored directly against the entity for any of the grouped tasks; image
                // content is filled in later from the file.
                var photos = DataService.ExecuteQuery<UploadEntityPhoto>($@"SELECT ImageFileName AS ImageName, ImageExtension AS ImageType , Timestamp AS TimeStamp ,Null  AS ImageContent FROM Entity_Photo WHERE {(String.IsNullOrEmpty(taskIDs) ? "" : " TaskID IN (" + taskIDs + ")")} AND EntityID  = {task.EntityID}") ?? new List<UploadEntityPhoto>();

                var notes = DataService.ExecuteQuery<UploadEntityNote>($@"SELECT NoteID, EntityID, Note, Timestamp FROM Entity_Note WHERE {(String.IsNullOrEmpty(taskIDs) ? "" : "TaskID IN (" + taskIDs + ")")} AND EntityID = {task.EntityID}") ?? new List<UploadEntityNote>();

                // Responses are collected across all grouped tasks for this asset.
                var responses = DataService.ExecuteQuery<UploadAssetResponse>($@"SELECT ar.TaskObsID, Response AS ResponseJson, RagResult FROM Asset_Response ar INNER JOIN Map_TaskObservation mto ON mto.TaskObsID = ar.TaskObsID WHERE TaskID IN ({taskIDs}) AND AssetID = {asset.AssetID};");

                var attributes = DataService.ExecuteQuery<UploadAssetAttributeValue>($@"SELECT AttributeValueID, AttributeValue, AssetID FROM Asset_AttributeValue WHERE AssetID = {task.AssetID}");
                var assetSamples = DataService.ExecuteQuery<SamplesTaken>($@"SELECT SampleID, AssetID, AnalysisTypeID, DateOfSample, SampleResultID, DateOfResult, MatrixTypeId, Temperature FROM Asset_Sample WHERE AssetID = {task.AssetID}");

                //Homeless photos
                photos.AddRange(FormatePhoto(taskIDs, task.EntityID));
                // Shared notes mapped to the grouped tasks are added the same way as the homeless
                // photos above.
                notes.AddRange(FormateNote(taskIDs, task.EntityID));

                asset.Photos = photos.Any() ? photos.ToArray() : new UploadEntityPhoto[0];
                asset.Notes = notes.Any() ? notes.ToArray() : new UploadEntityNote[0];
                asset.AssetResponses = responses != null ? responses.ToArray() : new UploadAssetResponse[0];
                asset.AttributeValues = attributes != null ? attributes.ToArray() : new UploadAssetAttributeValue[0];
                asset.AssetSamples = assetSamples != null ? assetSamples.ToArray() : new SamplesTaken[0];
                // The asset's overall RAG comes from the worst response across all grouped tasks.
                asset.RAG = DetermineRAGResult(asset.AssetResponses);

                if (asset.Photos != null && asset.Photos.Any())
                {
                    for (var i = 0; i < asset.Photos.Length; i++)
                    {
                        // Each photo's content is read from its image file as base64 after the
                        // list is complete, so both direct and homeless photos are loaded.
                        asset.Photos[i].ImageContent = StringExtensions.GetImagePath(asset.Photos[i].ImageName).ConvertPictureToBase64();
                    }
                    var cleaned = CleanPhotos(asset.Photos);
                    // Photos whose content came back empty are dropped and counted: with 4 photos
                    // and 1 unreadable file, 3 are sent and MissedPhotoCount is 1.
                    asset.MissedPhotoCount = asset.Photos.Length - cleaned.Length;
                    asset.Photos = cleaned;
                }

                task.Asset = asset;
                returnItems.Add(new UploadLvmItem { Task = task });
            }

            // The first task is never skipped, so returnItems holds at least one item here;
            // attempts, signatures and requests go on that first item only, so each is sent once.
            if (attempts != null && attempts.Count != 0)
            {
                ((UploadLvmItem)returnItems[0]).Attempts = attempts.ToArray();
            }

            if (signatures != null && signatures.Count != 0)
            {
                ((UploadLvmItem)returnItems[0]).Signatures = signatures.ToArray();
            }

            if (assetRequests != null && assetRequests.Count != 0)
            {
                ((UploadLvmItem)returnItems[0]).AssetRequests = assetRequests.ToArray();
            }

            // Each item carries one task group, and only the first also carries the shared lists.
            return returnItems;
        }

        /// <summary>
        /// Finds homeless photos, stored with EntityID 1 and TaskID 1, that Map_Task_Photo links to
        /// any of the given tasks on this entity; DISTINCT keeps a photo linked to two grouped
        /// tasks from appearing twice.
        /// </summary>
        private static List<UploadEntityPhoto> FormatePhoto(string taskIds, int entityId)
        {
            return DataService.ExecuteQuery<UploadEntityPhoto>($@"SELECT DISTINCT ImageFileName AS ImageName, ImageExtension AS ImageType , Timestamp AS TimeStamp ,Null  AS ImageContent FROM Entity_Photo p JOIN Map_Task_Photo tp ON tp.PhotoId = p.PhotoID AND p.EntityID = 1 AND p.TaskID = 1 WHERE tp.TaskId in ({taskIds}) AND tp.EntityId = {entityId}") ?? new List<UploadEntityPhoto>();
        }

        /// <summary>
        /// Same lookup as FormatePhoto for notes, taking the entity id from the mapping row rather
        /// than from the note.
        /// </summary>
        private static List<UploadEntityNote> FormateNote(string taskIds, int entityId)
        {
            return DataService.ExecuteQuery<UploadEntityNote>($@"SELECT DISTINCT n.NoteID, tn.EntityID, Note, Timestamp FROM Entity_Note n JOIN Map_Task_Note tn ON tn.NoteId = n.NoteID AND n.EntityID = 1 AND n.TaskID = 1 WHERE tn.TaskId in ({taskIds}) AND tn.EntityId = {entityId}") ?? new List<UploadEntityNote>();
        }

        /// <summary>
        /// Fills each signature's TaskIDs from Map_Signature_Task, using an empty array when no
        /// mapping exists.
        /// </summary>
        private static void FormateSignature(List<Signatures> signatures)
        {
            foreach (Signatures signature in signatures)
            {
                var tasks = DataService.ExecuteQuery<IntCast>($@"SELECT TaskID AS PropInt FROM Map_Signature_Task WHERE SignatureID = {signature.SignatureID}");
                signature.TaskIDs = tasks != null ? tasks.Select(x => x.PropInt).ToArray() : new int[0];
            }
        }

        /// <summary>
        /// Loads each attempt's photos, which are stored with the attempt's NoAccessID as TaskID,
        /// reads their content from the files and drops those that came back empty, recording how
        /// many were lost.
        /// </summary>
        private static void FormateAttempts(List<Attempts> attempts)
        {
            foreach (Attempts attempt in attempts)
            {
                var photos = DataService.ExecuteQuery<UploadEntityPhoto>($@"SELECT ImageFileName AS ImageName, ImageExtension AS ImageType, Timestamp AS TimeStamp, Null AS ImageContent FROM Entity_Photo WHERE EntityID = {attempt.EntityID} AND TaskID = {attempt.NoAccessID}");
                attempt.Photos = photos != null ? photos.ToArray() : new UploadEntityPhoto[0];

                if (attempt.Photos != null && attempt.Photos.Any())
                {
                    for (var i = 0; i < attempt.Photos.Length; i++)
                    {
                        attempt.Photos[i].ImageContent = StringExtensions.GetImagePath(attempt.Photos[i].ImageName).ConvertPictureToBase64();
                    }
                    var cleaned = CleanPhotos(attempt.Photos);
                    attempt.MissedPhotoCount = attempt.Photos.Length - cleaned.Length;
                    attempt.Photos = cleaned;
                }
            }
        }

        /// <summary>
        /// Casts every entry to UploadLvmItem and reads its Task, which holds because it is called
        /// only while the list contains task items built by the main loop.
        /// </summary>
        private static bool AlreadyInList(List<object> returnItems, int findId)
        {
            foreach (UploadLvmItem linkedTask in returnItems)
            {
                if (linkedTask.Task.TaskID == findId)
                    return true;

                // Checking associated ids too is what stops a grouped task from producing a second
                // item.
                foreach (UploadTaskItem linkedTasks in linkedTask.Task.AssociatedTasks)
                {
                    if (linkedTasks.TaskID == findId)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Red outranks Amber, which outranks Green; an empty array gives Green. For Amber, Green,
        /// Red the result goes Amber, stays Amber, then becomes Red, and a later Amber cannot lower
        /// it because that branch needs the result to still be Green.
        /// </summary>
        private static string DetermineRAGResult(UploadAssetResponse[] responses)
        {
            string result = "Green";

            foreach (UploadAssetResponse response in responses)
            {
                if (response.RagResult == "Red")
                {
                    result = "Red";
                }
                else if (response.RagResult == "Amber" && result == "Green")
                {
                    result = "Amber";
                }
            }

            return result;
        }

        /// <summary>
        /// Returns as soon as the outcome is fixed: a no-access completion gives NOACCESS and an
        /// in-progress task gives Process, whichever appears first; completed plus not-started
        /// tasks together give Process; only not-started gives NotStarted; anything else gives
        /// COMPLETEAUDIT. For Completed, Completed the result is COMPLETEAUDIT; for Completed,
        /// NotStarted it is Process on the second task.
        /// </summary>
        private static int DetermineTaskStatus(List<TaskView> tasks)
        {
            int completedData = 0;
            int notCompleted = 0;
            foreach (TaskView task in tasks)
            {
                switch ((Models.TaskStatus)task.TaskStatusID)
                {
                    case Models.TaskStatus.CompletedWithNoAccess:
                        return Constants.NOACCESS;
                    case Models.TaskStatus.Completed:
                        completedData += 1;
                        break;
                    case Models.TaskStatus.Process:
                        return (int)Models.TaskStatus.Process;
                    case Models.TaskStatus.NotStarted:
                        notCompleted += 1;
                        break;
                }
                // Checked after each task, so the mixed case returns as soon as both kinds have
                // been seen.
                if (completedData != 0 && notCompleted != 0)
                {
                    return (int)Models.TaskStatus.Process;
                }                
            }
            // Statuses outside the four cases are counted in neither total, so a NotStarted task
            // beside such a task makes the counts differ and the result is COMPLETEAUDIT.
            if(notCompleted == tasks.Count)
            {
                return (int)Models.TaskStatus.NotStarted;
            }
            return Constants.COMPLETEAUDIT;
        }

        /// <summary>
        /// Joins the task id and its associated ids with " ," for the IN (...) filters, for example
        /// 12 with 15 and 18 gives "12 ,15 ,18".
        /// </summary>
        private static string TaskIDs(UploadLvmTaskItem item)
        {
            var ids = new StringBuilder(item.TaskID.ConvertToString());
            foreach (UploadTaskItem linkedItem in item.AssociatedTasks)
            {
                ids.Append(string.Format(" ,{0}", linkedItem.TaskID));
            }

            return ids.ToString();
        }
    }
}
