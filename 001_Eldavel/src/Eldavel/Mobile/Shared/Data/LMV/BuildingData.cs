/*
 * Static helpers that read and write building data through DataService: loading a building by key,
 * saving an entity no-access record, listing the no-access reasons sorted by description, and
 * finding a building's entity ID in Map_Entity.
 */
using Eldavel.Mobile.Data;
using Eldavel.Mobile.Models;
using Eldavel.Mobile.Models.AssetAuditor;
using System;
using System.Collections.Generic;

namespace Eldavel.Mobile.Shared.Data.LMV
{
    public class BuildingData
    {
        public static Building GetBuilding(int id)
        {
            // Any exception from the read is caught and turned into a null return.
            try
            {
                return DataService.ReadByPrimaryId<Building>(id);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        public static void InsertNoAccessReason(EntityNoAccess noAccess)
        {
            // A NoAccessId of 0 marks a record not yet stored, so it is inserted; any other value
            // updates the existing row.
            if (noAccess.NoAccessId == 0)
            {
                DataService.ExecuteInsert(noAccess);
            }
            else
            {
                DataService.ExecuteUpdate<EntityNoAccess>(noAccess);
            }
        }

        public static List<NoAccessReason> NoAccessReasons
        {
            get
            {
                return DataService.ExecuteQuery<NoAccessReason>("SELECT ReasonID, ReasonDescription FROM sys_NoAccessReasons ORDER BY ReasonDescription");
            }
        }

        public static int GetEntityId(int buildingId)
        {
            // Only Map_Entity rows with EntityType 'B' are searched, so asset or other entity rows
            // sharing the BuildingID are not matched.
            return DataService.ExecuteScalar<int>($"SELECT EntityID FROM Map_Entity WHERE BuildingID = {buildingId} AND EntityType = 'B'");
        }

    }
}
