/*
 * Reads and writes per-entity no-access records in Entity_NoAccess through DataService, and lists
 * the reasons a user can pick from sys_NoAccessReasons. InsertOrUpdateNoAccessReason looks up any
 * stored row for the same EntityID to choose between inserting and updating.
 */
using Eldavel.Mobile.Data;
using Eldavel.Mobile.Models;
using System.Collections.Generic;
using System.Linq;

namespace Eldavel.Mobile.Shared.Data.SharedLmvTM
{
    public class AssetNoAccess
    {
        public static void InsertOrUpdateNoAccessReason(EntityNoAccess noAccess)
        {
            // If a row already exists for this EntityID, that row is updated; if none exists, a
            // new row is inserted.
            var sysEntityNoAccess = GetSysNoAccessByEntityId(noAccess.EntityId);
            if (sysEntityNoAccess == null)
            {
                DataService.ExecuteInsert(noAccess);
                return;
            }
            // Copying the stored NoAccessId makes the update overwrite the existing row, whatever
            // key the caller had set.
            noAccess.NoAccessId = sysEntityNoAccess.NoAccessId;
            DataService.ExecuteUpdate(noAccess);
        }


        public static EntityNoAccess GetSysNoAccessByEntityId(int entityId)
        {
            var data = DataService.ExecuteQuery<EntityNoAccess>($"SELECT * FROM Entity_NoAccess WHERE EntityID = '{entityId}'");
            // A null result gives null, and so does an empty one through FirstOrDefault; if
            // several rows match, only the first is used.
            if (data == null)
                return null;
            return data.FirstOrDefault();
        }

        /// <summary>
        /// The reasons are queried again on every read, sorted by their description.
        /// </summary>
        public static List<NoAccessReason> NoAccessReasons => DataService.ExecuteQuery<NoAccessReason>(@"SELECT * FROM sys_NoAccessReasons ORDER BY ReasonDescription");

        public static void DeleteNoAccess(int entityID)
        {
            DataService.ExecuteNonQuery($"Delete from Entity_NoAccess WHERE EntityID = {entityID}");
        }
    }
}
