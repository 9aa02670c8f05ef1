/*
 * Data-access helpers for an asset's inspection tasks: reading a task's observations, saving or
 * deleting the asset's response to each task observation, listing tasks and samples, updating task
 * status, completion and sign-off, and counting or storing signatures. Responses are identified by
 * the pair AssetID and TaskObsID; SaveAssetResponseData and DeleteTaskResponseData both look up
 * the stored ResponseID through CheckTaskResponseAvailable before writing. Tasks reach an asset
 * through Map_Entity, whose EntityID links Task rows to the asset.
 */
using Eldavel.Mobile.Data;
using Eldavel.Mobile.Models;
using Eldavel.Mobile.Shared.Models;
using Eldavel.Mobile.Shared.Models.SharedLmvTM;
using System;
using System.Collections.Generic;
using System.Text;

namespace Eldavel.Mobile.Shared.Data.SharedLmvTM
{
    public static class AssetTask
    {
        public static List<AssetTaskObservation> GetTaskObservationData(int taskID)
        {
            // The join adds each observation's text and response list to the TaskObsID that
            // responses refer to.
            var result = DataService.ExecuteQuery<AssetTaskObservation>(string.Format("SELECT MTO.ObservationID, Observation, ResponseList, AssetTypeID, TaskObsID  FROM Map_TaskObservation MTO INNER JOIN Asset_Observation AO ON MTO.ObservationID = AO.ObservationID WHERE MTO.TaskID = {0}", taskID));
            return result;
        }

        public static void DeleteTaskResponseData(Asset_Response response)
        {

            // The caller's ResponseID is replaced by the stored one so the delete hits the
            // existing row; with no stored response nothing is deleted.
            int responseID = CheckTaskResponseAvailable(response.AssetID, response.TaskObsID);
            if (responseID != 0)
            {
                response.ResponseID = responseID;
                DataService.ExecuteDelete(response);
            }
        }

        /// <summary>
        /// Returns the stored ResponseID for the asset and task observation, or 0 when the query
        /// throws; both callers treat 0 as no response yet.
        /// </summary>
        public static int CheckTaskResponseAvailable(int assetID, int taskObsID)
        {
            try
            {
                var responseID = DataService.ExecuteScalar<int>(string.Format("SELECT ResponseID FROM Asset_Response WHERE AssetID = {0} AND TaskObsID ={1};", assetID, taskObsID));
                return responseID;
            }
            catch (Exception e)
            {
                return 0;
            }
        }
        public static List<Asset_Response> GetResponseByAssetId(int assetID)
        {
            return DataService.ExecuteQuery<Asset_Response>($"SELECT * FROM Asset_Response WHERE AssetID = {assetID}") ?? new List<Asset_Response>();
        }
        public static List<TaskView> GetTasks(int assetID)
        {
            // The WHERE on ME.assetId discards unmatched LEFT JOIN rows, so only tasks linked to
            // the asset are returned; a null result becomes an empty list.
            return DataService.ExecuteQuery<TaskView>(
            string.Format("SELECT T.TaskID,T.TaskPlanTitle, TaskDescription, T.Priority, T.DueDate,TaskStatusID " +
                           "FROM Task T lEFT JOIN Map_entity ME " +
                           "ON T.EntityID = ME.EntityID " +
                           "WHERE ME.assetId = {0}", assetID)) ?? new List<TaskView>();
        }
        public static List<Sample> GetSamples(int assetID)
        {
            StringBuilder sql = new StringBuilder();

            sql.Append("SELECT asl.SampleID, dt.DocumentTypeName, mt.MatrixType, asl.DateofSample " +
                " FROM Asset_Sample asl " +
                "INNER JOIN sys_DocumentType dt ON dt.DocumentTypeID = asl.AnalysisTypeID " +
                "INNER JOIN sys_MatrixType mt ON mt.MatrixTypeId = asl.MatrixTypeId ");
            sql.Append(string.Format("WHERE asl.AssetID = {0}", assetID));

            return DataService.ExecuteQuery<Sample>(sql.ToString());
        }
        public static void SaveAssetResponseData(Asset_Response response)
        {

            // A second save for the same asset and task observation updates the stored row instead
            // of adding another.
            int responseID = CheckTaskResponseAvailable(response.AssetID, response.TaskObsID);
            if (responseID == 0)
            {
                DataService.ExecuteInsert(response);
            }
            else
            {
                response.ResponseID = responseID;
                DataService.ExecuteUpdate(response);
            }
        }

        public static void UpdateTask(int taskID, int taskStatusID, string completionComments, string startedDateTime, string CompletedDateTime)
        {
            // IFNULL keeps the first recorded start time, while status, comment and completion
            // time are overwritten on every call.
            var result = DataService.ExecuteNonQuery(string.Format("UPDATE Task SET taskStatusID = {0}, Started = IFNULL(Started,'{1}'), CompletionComment = '{2}', Completed = '{3}' WHERE TaskID={4};", taskStatusID, startedDateTime?.Replace("'", "''"), completionComments?.Replace("'", "''"), CompletedDateTime?.Replace("'", "''"), taskID));
        }
        public static void UpdateAssetTaskNoAccess(int assetID, string dateTime)
        {

            // Stamps the same time as start and completion on the asset's tasks and sets status 3,
            // leaving status 2 tasks untouched, the same status GetTaskRemainCount excludes.
            var result = DataService.ExecuteNonQuery(string.Format("UPDATE Task SET TaskStatusID = 3, Started = '{0}', Completed = '{1}' WHERE TaskStatusID != 2 AND EntityID = (SELECT EntityID FROM Map_Entity WHERE AssetID = {2})", dateTime?.Replace("'", "''"), dateTime?.Replace("'", "''"), assetID));
        }
        public static int GetTaskRemainCount(int assetID)
        {
            // Any status other than 2 counts as remaining.
            return DataService.ExecuteScalar<int>(string.Format("SELECT COUNT(t.taskid) AS Counter FROM Task T LEFT JOIN Map_Entity ME ON T.EntityID = ME.EntityID WHERE T.TaskStatusID != 2 AND ME.AssetID={0};", assetID));

        }
        public static string GetTaskComment(int taskID)
        {
            return DataService.ExecuteScalar<string>(string.Format("Select CompletionComment FROM Task WHERE TaskID={0}", taskID));
        }
        public static void UpdateTaskSignOff(int assetID)
        {
            // LIMIT 1 keeps the subquery to one EntityID, the first Map_Entity row found for the
            // asset.
            DataService.ExecuteNonQuery(string.Format("UPDATE Task SET signoff = 1 WHERE EntityID=(SELECT M.EntityID FROM Map_Entity M WHERE M.AssetID = {0} LIMIT 1); ", assetID));
        }
        public static bool CheckTaskAvailability(int TaskId)
        {

            return (DataService.ExecuteScalar<int>(string.Format("SELECT COUNT(*) FROM TASK WHERE TaskID={0}", TaskId)) > 0 ? true : false);
        }
        public static TaskStatus GetTasksStatus(int taskID)
        {
            var taskStatus = DataService.ExecuteQuery<IntCast>(string.Format("SELECT TaskStatusID AS PropInt FROM Task T WHERE T.TaskID = {0}", taskID));
            // A null query result is read as NotStarted; otherwise the first row's status ID is
            // cast to TaskStatus.
            if (taskStatus == null)
            {
                return TaskStatus.NotStarted;
            }
            else
            {
                return (TaskStatus)taskStatus[0].PropInt;
            }
        }
        public static int GetSignature(int id)
        {
            // Returns a count of signature rows for the task, not a signature.
            return DataService.ExecuteScalar<int>(string.Format("SELECT COUNT(TaskID) FROM TaskSignatures WHERE TaskID = {0}", id));
        }
        public static void SaveSignature(Signature signature)
        {
            DataService.ExecuteInsert(signature);
        }
        public static void UpdateSignature(Signature signature)
        {
            DataService.ExecuteUpdate(signature);
        }
    }
}
