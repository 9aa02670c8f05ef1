/*
 * Reads and updates building, task, schematic and no-access records through DataService and shapes
 * the results for screens. Every task update goes through GetTaskByEntityId: the entity ID is
 * turned into text and parsed back, then the single Task row for that entity is loaded, changed in
 * memory and written back whole. DataService.ExecuteQuery returns null for an empty result, so
 * each query here checks for null before taking a row or sorting.
 */
using Eldavel.Mobile.Models;
using Eldavel.Mobile.Models.AssetAuditor;
using Eldavel.Mobile.Models.Report;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Eldavel.Mobile.Shared;

namespace Eldavel.Mobile.Data
{
    public static class BuildingData
    {
        /// <summary>
        /// Callers get null instead of an exception whenever the primary-key read throws.
        /// </summary>
        public static Building GetBuilding(int id)
        {
            try
            {
                return DataService.ReadByPrimaryId<Building>(id);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns null, not an empty list, when the table has no rows, because ExecuteQuery maps
        /// an empty result to null.
        /// </summary>
        public static List<EntitySchematic> GetAllSchematics
        {
            get
            {
                return DataService.ExecuteQuery<EntitySchematic>("SELECT * FROM Entity_Schematic");
            }
        }

        public static void UpdateBuilding(Building building)
        {
            DataService.ExecuteUpdate(building);
        }

        /// <summary>
        /// Only the comment changes, and no TaskTrace row is written, unlike the audit updates; an
        /// unknown or non-numeric entity ID is silently ignored.
        /// </summary>
        public static void UpdateTaskComments(string entityId, string comments)
        {
            var task = GetTaskByEntityId(entityId);
            if (task == null)
                return;

            task.CompletionComment = comments;
            DataService.ExecuteUpdate(task);
        }

        public static void UpdateTaskSignature(string entityId, string signedPerson, string signatureBase64)
        {
            var task = GetTaskByEntityId(entityId);
            if (task == null)
                return;

            task.SignedPerson = signedPerson;
            task.SignatureBase64 = signatureBase64;
            DataService.ExecuteUpdate(task);
        }

        /// <summary>
        /// Here and in UpdateEndAudit the trace is inserted before the update, so the trace row
        /// exists even if the write that follows fails, because ExecuteUpdate logs its errors and
        /// returns normally.
        /// </summary>
        public static void UpdateStartAudit(string startAudit, int taskStatusID, int entityID)
        {
            var task = GetTaskByEntityId(entityID.ConvertToString<int>());
            if(task == null)
                return;

            task.Started = startAudit;
            task.TaskStatusID = taskStatusID;
            TaskTrace.InsertTrace(task.TaskID, TaskTrace.EnumDBAction.Update);
            DataService.ExecuteUpdate(task);
        }

        public static void UpdateEndAudit(string endAudit, int taskStatusID, int entityID)
        {
            var task = GetTaskByEntityId(entityID.ConvertToString<int>());
            if(task == null)
                return;

            task.Completed = endAudit;
            task.TaskStatusID = taskStatusID;
            TaskTrace.InsertTrace(task.TaskID, TaskTrace.EnumDBAction.Complete);
            DataService.ExecuteUpdate(task);
        }

        /// <summary>
        /// Started and Completed get the same timestamp, so a no-access visit reads as closed with
        /// no duration, and the trace is recorded as NoAccess rather than Complete.
        /// </summary>
        public static void UpdateTaskWithNoAccess(string endTimeStamp, int taskStatusID, string comments, int entityID)
        {
            var task = GetTaskByEntityId(entityID.ConvertToString<int>());
            if(task == null)
                return;

            task.Completed = endTimeStamp; 
            task.Started = endTimeStamp; 
            task.TaskStatusID = taskStatusID;
            task.CompletionComment = comments;
            TaskTrace.InsertTrace(task.TaskID, TaskTrace.EnumDBAction.NoAccess);
            DataService.ExecuteUpdate(task);
        }

        /// <summary>
        /// ExecuteScalar catches its own query failures and returns 0 for int, so -1 appears only
        /// when an exception escapes that call.
        /// </summary>
        public static int GetAuditStatus(int entityID)
        {
            try
            {
                var status = DataService.ExecuteScalar<int>($@"SELECT TaskStatusID FROM Task WHERE EntityID = {entityID};");

                return status;
            }
            catch (Exception ex)
            {
                return -1;
            }
        }

        public static TaskSchedule GetTaskStartEnd(int entityID)
        {
            var task = DataService.ExecuteQuery<TaskSchedule>($@"SELECT Started, Completed FROM task WHERE EntityID = {entityID}");
            if (task == null)
                return null;

            return task.FirstOrDefault();
        }

        public static List<BuildingList> Buildings
        {
            get
            {
                var sql = new StringBuilder();
                sql.Append("SELECT B.BuildingID, M.EntityID, AddressLine1, AddressLine2, City, Postcode, DueDate, DueTime, T.TaskID,");
                // Health comes from TaskStatusID: 2 or 3 give Completed, 1 gives Started, and any
                // other value, for example 0, gives Yet to Start. Reserved is 1 only when Priority
                // is 2.
                sql.Append("CASE WHEN TaskStatusID == 2 OR TaskStatusId == 3 THEN 'Completed' WHEN TaskStatusID == 1 THEN 'Started' ELSE 'Yet to Start' END [Health],");
                sql.Append("CASE WHEN Priority == 2 THEN 1 ELSE 0 END Reserved,");
                // Completed is 1 when the task has any completion timestamp. NoAccess is 1 when a
                // matching Entity_NoAccess row exists.
                sql.Append("CASE WHEN Completed IS NULL THEN 0 ELSE 1 END Completed,");
                sql.Append("CASE WHEN N.reasonId IS NOT NULL THEN 1 ELSE 0 END NoAccess ");
                sql.Append("FROM Building B ");
                // The inner joins drop buildings that have no mapped entity and task, while the
                // left join keeps tasks that have no no-access record.
                sql.Append("INNER JOIN Map_Entity M ON M.BuildingID = B.BuildingID ");
                sql.Append("INNER JOIN Task T ON T.EntityID = M.EntityID ");
                sql.Append("LEFT JOIN Entity_NoAccess N ON N.EntityID = T.EntityID");

                var buildingLists = DataService.ExecuteQuery<BuildingList>(sql.ConvertToString());
                if (buildingLists == null)
                    return new List<BuildingList>();

                // The list is sorted in memory by the first address line, and an empty result
                // becomes an empty list rather than null.
                return buildingLists.OrderBy(s => s.AddressLine1).ToList();
            }
        }

        public static List<NoAccessReason> NoAccessReasons
        {
            get
            {
                // Unlike Buildings, this returns null rather than an empty list when no reasons
                // are stored.
                var reasons = DataService.ExecuteQuery<NoAccessReason>("SELECT * FROM sys_NoAccessReasons ORDER BY ReasonDescription");
                return reasons;
            }
        }

        public static EntityNoAccess GetNoAccessReasonByEntityId(int entityId)
        {
            var access = DataService.ExecuteQuery<EntityNoAccess>($@"SELECT * FROM Entity_NoAccess WHERE EntityID = '{entityId}'");
            if (access == null)
                return null;

            return access.FirstOrDefault();
        }

        public static string GetLongLatForBuilding(int buildingId)
        {
            // The stored text is returned as it is; a failed query yields null, the default for
            // string.
            var longlat = DataService.ExecuteScalar<string>($@"SELECT Longlat FROM Building WHERE BuildingID = '{buildingId}'");
            return longlat;
        }

        public static TaskReport GetTaskReportByEntityID(string entityID)
        {
            if (!int.TryParse(entityID, out var id))
                return null;

            // SingleOrDefault throws InvalidOperationException if the entity has more than one
            // task row, and nothing here catches it.
            var taskReport = DataService.ExecuteQuery<TaskReport>("SELECT TaskID, EntityID, TaskStatusID, Priority AS Priority, CompletionComment FROM Task WHERE EntityID = " + id)?.SingleOrDefault();
            return taskReport;
        }

        public static TaskTable GetTaskByEntityId(string entityID)
        {
            if (!int.TryParse(entityID, out var id))
                return null;

            // SingleOrDefault expects at most one task per entity and throws if there are more;
            // every update method above inherits that rule.
            var taskreport = DataService.ExecuteQuery<TaskTable>("SELECT * FROM Task WHERE EntityID = " + id + " ORDER BY DueDate")?.SingleOrDefault(); 
            return taskreport;
        }
    }
}
