/*
 * Records no-access visits to tasks. InsertNoAccess saves a TaskNoAccess row and, when
 * MarkNoAccess is set, first sets status 3 on every task listed in its comma-separated Tag.
 * UpdateTaskAttempt increments AttemptCount on the listed tasks and links each one to a no-access
 * record.
 */
using Eldavel.Mobile.Data;
using Eldavel.Mobile.Shared.Models.LMV;
using System;
using System.Globalization;
using System.Linq;

namespace Eldavel.Mobile.Shared.Data.SharedLmvTM
{
    public static class TaskNoAccessData
    {
        public static int InsertNoAccess(TaskNoAccess noAccess)
        {
            if (noAccess.MarkNoAccess)
            {
                // Status 3 is one of the two statuses that AssetsData lists as completed, so
                // marked tasks leave the open-task list.
                DataService.ExecuteNonQuery(@"UPDATE Task SET TaskStatusID = 3 WHERE TaskID IN (" + ToIdList(noAccess.Tag) + ")");
            }

            // Returns whatever value ExecuteInsert gives back.
            return DataService.ExecuteInsert(noAccess);
        }

        public static void UpdateNoAccess(TaskNoAccess noAccess)
        {
            DataService.ExecuteUpdate(noAccess);
        }

        public static TaskNoAccess GetSysNoAccessById(int noAccessId)
        {
            return DataService.ReadByPrimaryId<TaskNoAccess>(noAccessId);
        }

        public static void UpdateTaskAttempt(string taskids, int noAccessId)
        {
            var idList = ToIdList(taskids);
            DataService.ExecuteNonQuery(@"UPDATE Task SET AttemptCount = AttemptCount + 1 WHERE TaskID IN (" + idList + ")");
            // idList is already normalised, so each piece here is a plain integer.
            var taskIds = idList.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var taskId in taskIds)
            {
                // NOT EXISTS stops repeat calls from adding the same pair twice, while
                // AttemptCount above still rises on every call.
                DataService.ExecuteNonQuery($@"INSERT INTO Map_Task_NoAccess (NoAccessId, TaskID) SELECT {noAccessId}, {taskId} WHERE NOT EXISTS (SELECT 1 FROM Map_Task_NoAccess WHERE NoAccessId = {noAccessId} AND TaskID = {taskId}) ");
            }
        }

        private static string ToIdList(string ids)
        {
            if (string.IsNullOrWhiteSpace(ids))
                return string.Empty;
            return string.Join(",", ids.Split(',')
                .Select(id => id.Trim())
                .Where(id => id.Length > 0)
                .Select(id => int.Parse(id, NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture)));
        }
    }
}
