/*
 * Manages photo rows in Entity_Photo and the geographic location of an entity's building.
 * InsertPhoto upserts by image file name. PhotoCount merges direct and task-linked photos, counts
 * those whose file exists under AppSettings.PicturesPath, and deletes rows whose file is gone, so
 * counting also changes the table. For the Legionella app, task-linked photos are found through
 * Map_Task_Photo rows whose photos carry EntityID and TaskID 1.
 */
using Eldavel.Mobile.Data;
using Eldavel.Mobile.Models;
using Eldavel.Mobile.Shared;
using Eldavel.Mobile.Shared.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Eldavel.Mobile.Data
{
    public static class PhotoData
    {
        public static List<EntityPhoto> GetAllPhotosByEntityId(string entityId)
        {
            // Returns a mutable list, newest first, which PhotoCount extends in place; a null
            // query result becomes an empty list.
            var list = DataService.ExecuteQuery<EntityPhoto>("SELECT * FROM Entity_Photo WHERE EntityId = '" + EscapeSql(entityId) + "' ORDER BY TimeStamp DESC; ") ?? new List<EntityPhoto>();
            return list;
        }

        public static bool InsertPhoto(EntityPhoto photo)
        {
            try
            {
                // A result of 0 is taken to mean no row has this file name, so the photo is
                // inserted rather than updated.
                var existingPhotoId = PhotoCheckAvailability(photo.ImageFileName);
                // The update object carries the existing PhotoID as its key, while the object
                // passed in is not changed.
                if (existingPhotoId != 0)
                    DataService.ExecuteUpdate<EntityPhoto>(new EntityPhoto()
                    {
                        PhotoID = existingPhotoId,
                        EntityID = photo.EntityID,
                        ImageFileName = photo.ImageFileName,
                        ImageExtension = photo.ImageExtension,
                        Timestamp = photo.Timestamp,
                        TaskID = photo.TaskID
                    });
                else
                    DataService.ExecuteInsert<EntityPhoto>(photo);
                return true;
            }
            catch
            {
                // Any exception from the lookup, update or insert is swallowed and reported only
                // as false.
                return false;
            }
        }

        public static bool UpdatePhoto(EntityPhoto photo)
        {
            try
            {
                // Only these six fields are copied into a fresh object for the update, so other
                // properties of the argument are not passed on.
                DataService.ExecuteUpdate<EntityPhoto>(new EntityPhoto()
                {
                    PhotoID = photo.PhotoID,
                    EntityID = photo.EntityID,
                    ImageFileName = photo.ImageFileName,
                    ImageExtension = photo.ImageExtension,
                    Timestamp = photo.Timestamp,
                    TaskID = photo.TaskID
                });
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool CheckLatLangForBuilding(int entityId)
        {
            var longLat = DataService.ExecuteScalar<string>(string.Format("SELECT LongLat FROM Building b INNER JOIN Map_Entity me ON b.BuildingID = me.BuildingID WHERE EntityID = {0} LIMIT 1", entityId));
            // Returns true when the building's LongLat is null or empty, meaning no location is
            // stored yet; this includes the case where the entity has no mapped building.
            return string.IsNullOrEmpty(longLat);
        }
        public static bool DeletePhotoById(int photoId)
        {
            try
            {
                // The row is loaded first so the delete receives a full object; a failure in
                // either step returns false.
                var data = DataService.ReadByPrimaryId<EntityPhoto>(photoId);
                DataService.ExecuteDelete<EntityPhoto>(data);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static int PhotoCount(string EntityID)
        {
            var count = 0;
            var entityPhotoList = GetAllPhotosByEntityId(EntityID);
            // Task-linked photos are appended to the direct ones, and both sets are counted
            // together.
            entityPhotoList.AddRange(GetPhotosByEntityId(EntityID));
            if (!entityPhotoList.Any()) return 0;
            foreach (var item in entityPhotoList)
            {
                // Only rows whose file exists are counted. For example, 3 rows with one file
                // missing return 2, and that missing row is deleted, with delete errors ignored.
                if (File.Exists(Path.Combine(AppSettings.PicturesPath, item.ImageFileName)))
                    count++;
                else
                {
                    try
                    {
                        DataService.ExecuteDelete<EntityPhoto>(item);
                    }
                    catch
                    {
                    }
                }
            }
            return count;
        }

        public static List<EntityPhoto> GetPhotosByEntityId(string entityId)
        {
            // Apps other than Legionella have no task-linked photos and get an empty list without
            // a query.
            if (AppSettings.App != Apps.Legionella)
                return new List<EntityPhoto>();
            return DataService.ExecuteQuery<EntityPhoto>("SELECT DISTINCT p.* FROM Entity_Photo p JOIN Map_Task_Photo tp ON tp.PhotoId = p.PhotoID AND p.EntityID = 1 AND p.TaskID = 1 WHERE tp.EntityId = '" + EscapeSql(entityId) + "' ORDER BY TimeStamp DESC;") ?? new List<EntityPhoto>();
        }

        public static void UpdateLongLatForBuilding(string longlat, int entityId)
        {
            // The location is written to the building of the first Map_Entity row for this entity,
            // with quotes in longlat doubled.
            DataService.ExecuteNonQuery(string.Format("UPDATE Building SET Longlat = '{0}' WHERE BuildingID = (SELECT BuildingID FROM Map_Entity WHERE EntityID = {1} LIMIT 1)", EscapeSql(longlat), entityId));
        }

        private static int PhotoCheckAvailability(string filename)
        {
            // Finds the first photo row with this exact file name, escaped the same way as the
            // other queries.
            return DataService.ExecuteScalar<int>("SELECT PhotoID FROM Entity_Photo WHERE ImageFileName = '" + EscapeSql(filename) + "' LIMIT 1");
        }

        public static void UpdateTaskId(int entityId, int oldId, int newId)
        {
            // Moves all of an entity's photos from oldId to newId. For example, with entityId 5,
            // oldId -1 and newId 42, every photo of entity 5 with TaskID -1 gets TaskID 42.
            DataService.ExecuteNonQuery(string.Format("UPDATE Entity_Photo SET TaskID = {0} WHERE EntityID = {1} AND TaskID = {2}", newId, entityId, oldId));
        }

        private static string EscapeSql(string value)
        {
            return value?.Replace("'", "''");
        }
    }
}
