/*
 * Gives static data access for notes attached to an entity in the Entity_Note table. It reads,
 * inserts, updates and deletes through DataService. It also counts notes, adding task-linked notes
 * when the app is Legionella.
 */
using Eldavel.Mobile.Data;
using Eldavel.Mobile.Models;
using Eldavel.Mobile.Shared;
using Eldavel.Mobile.Shared.Models;
using System;
using System.Collections.Generic;

namespace Eldavel.Mobile.Data
{
    public static class NotesData
    {
        public static List<Notes> GetAllNotes(string entityId)
        {
            // Quotes in entityId are doubled before it is embedded. Notes come back newest first,
            // and a null result becomes an empty list.
            return DataService.ExecuteQuery<Notes>("SELECT * FROM Entity_Note WHERE entityid = '" + EscapeSql(entityId) + "' ORDER BY timestamp DESC; ") ?? new List<Notes>();
        }
        public static void InsertNote(Notes note)
        {
            DataService.ExecuteInsert<EntityNote>(note);
        }
        public static void UpdateNote(Notes note)
        {
            DataService.ExecuteUpdate<EntityNote>(note);
        }
        public static void DeleteNote(Notes note)
        {
            DataService.ExecuteDelete<EntityNote>(note);
        }
        public static int NotesCount(int entityId)
        {
            var count = 0;
            // For Legionella, this counts notes linked to the entity through Map_Task_Note whose
            // own EntityID and TaskID are both 1, since {0} is filled with 1.
            if (AppSettings.App == Apps.Legionella)
                count = DataService.ExecuteScalar<int>(string.Format("SELECT DISTINCT COUNT(n.NoteID) FROM Entity_Note n JOIN Map_Task_Note tn ON tn.NoteId = n.NoteID AND n.EntityID = {0} AND n.TaskID = {0} WHERE tn.EntityId = {1} ORDER BY TimeStamp DESC;", 1, entityId));

            // Direct notes are added to any task-linked count, so a Legionella entity with 2
            // linked and 3 direct notes returns 5.
            count += DataService.ExecuteScalar<int>(string.Format("SELECT COUNT(*) AS COUNT FROM Entity_Note WHERE EntityID = '{0}'",entityId));
            return count;
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted SQL literal; null stays null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value?.Replace("'", "''");
        }
    }
}
