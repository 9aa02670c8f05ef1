/*
 * Wraps the SQLite database at Shared.AppSettings.DbPath in static helpers for insert, update,
 * delete, raw queries and primary-key reads, opening and disposing a new connection on every call.
 * Six of the methods catch exceptions and pass them to HandleException. That handler recognises a
 * few exact missing-table or missing-column messages, repairs the schema and returns true, and the
 * caller then reruns the same operation. Any other error is logged, and the caller returns a
 * fallback of 0, null or default. ExecuteInsertOrReplace, the key-based ExecuteDelete and
 * ReadByPrimaryId have no catch, so their errors reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eldavel.Mobile.Shared.Data.Base;
using Eldavel.Mobile.Shared.Logging;

namespace Eldavel.Mobile.Data
{
    public static class DataService
    {
        /// <summary>
        /// The null check sits inside the try, so a null object is logged through HandleException
        /// and 0 is returned rather than thrown. On success, the row count from Insert replaces the
        /// initial -1.
        /// </summary>
        public static int ExecuteInsert<T>(T insertObj)
        {
            try
            {
                int rows = -1;
                if (insertObj == null)
                {
                    throw new ArgumentException("Insert object parameter must be set");
                }

                using (SQLiteConnection connection = new SQLiteConnection(Shared.AppSettings.DbPath))
                {
                    rows = connection.Insert(insertObj);
                    connection.Commit();
                }

                return rows;
            }
            catch (Exception exception)
            {
                // After a schema repair the whole insert runs again on a new connection; when no
                // repair applies, the method falls through to return 0.
                if (HandleException(exception))
                    return ExecuteInsert(insertObj);
            }

            return 0;
        }

        /// <summary>
        /// There is no catch or retry, so the ArgumentException for null and any database error go
        /// straight to the caller.
        /// </summary>
        public static int ExecuteInsertOrReplace<T>(T insertObj)
        {
            int rows = -1;
            if (insertObj == null)
            {
                throw new ArgumentException("Insert object parameter must be set");
            }

            using (SQLiteConnection connection = new SQLiteConnection(Shared.AppSettings.DbPath))
            {
                rows = connection.InsertOrReplace(insertObj);
                connection.Commit();
            }

            return rows;
        }


        /// <summary>
        /// Errors, including the ArgumentException for a null object, are logged and swallowed, so
        /// the method returns normally whether or not the row was written.
        /// </summary>
        public static void ExecuteUpdate<T>(T updateObj)
        {
            try
            {
                if (updateObj == null)
                {
                    throw new ArgumentException("Update object parameter must be set");
                }

                using (SQLiteConnection connection = new SQLiteConnection(Shared.AppSettings.DbPath))
                {
                    connection.Update(updateObj);
                    connection.Commit();
                }
            }
            catch (Exception exception)
            {
                if (HandleException(exception))
                    ExecuteUpdate(updateObj);
            }
        }

        public static void ExecuteDelete<T>(T deleteObj)
        {
            try
            {
                if (deleteObj == null)
                {
                    throw new ArgumentException("Delete object parameter must be set");
                }

                using (SQLiteConnection connection = new SQLiteConnection(Shared.AppSettings.DbPath))
                {
                    connection.Delete(deleteObj);
                    connection.Commit();
                }
            }
            catch (Exception exception)
            {
                if (HandleException(exception))
                    ExecuteDelete(deleteObj);
            }
        }

        /// <summary>
        /// Only negative keys are rejected, so 0 is passed through to the delete; like
        /// ExecuteInsertOrReplace, this method has no catch or retry.
        /// </summary>
        public static void ExecuteDelete<T>(int primaryKey)
        {
            if (primaryKey < 0)
            {
                throw new ArgumentException("Delete object parameter must be set");
            }

            using (SQLiteConnection connection = new SQLiteConnection(Shared.AppSettings.DbPath))
            {
                connection.Delete<T>(primaryKey);
                connection.Commit();
            }
        }

        public static List<T> ExecuteQuery<T>(string query)
        {
            // The empty-query check sits outside the try, so unlike in ExecuteNonQuery this
            // ArgumentException reaches the caller.
            if (string.IsNullOrEmpty(query))
            {
                throw new ArgumentException("Query parameter must be set");
            }

            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(Shared.AppSettings.DbPath))
                {
                    SQLiteCommand command = new SQLiteCommand(connection)
                    {
                        CommandText = query
                    };

                    var executeList = command.ExecuteQuery<T>();
                    // An empty result is turned into null, so callers must test for null rather
                    // than for a count of 0.
                    if (executeList == null || !executeList.Any())
                    {
                        return null;
                    }

                    return executeList;
                }
            }
            catch (Exception exception)
            {
                // The inner try makes any exception from the repair or the rerun end in null
                // instead of escaping.
                try
                {
                    if (HandleException(exception))
                        return ExecuteQuery<T>(query);
                }
                catch(Exception x)
                {
                    return null;
                }
            }

            return null;
        }

        public static T ExecuteScalar<T>(string query)
        {
            if (string.IsNullOrEmpty(query))
            {
                throw new ArgumentException("Query parameter must be set");
            }

            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(Shared.AppSettings.DbPath))
                {
                    SQLiteCommand command = new SQLiteCommand(connection)
                    {
                        CommandText = query
                    };

                    var scalar = command.ExecuteScalar<T>();
                    // For a reference or nullable T this maps a null result to default; for a
                    // value type such as int the test is never true, and the value is returned as
                    // read.
                    if (scalar == null)
                    {
                        return default;
                    }

                    return scalar;
                }
            }
            catch (Exception exception)
            {
                try
                {
                    if (HandleException(exception))
                        return ExecuteScalar<T>(query);
                }
                catch (Exception x)
                {
                    return default;
                }
            }

            return default;
        }

        /// <summary>
        /// Returns the number of rows changed, or 0 when the statement fails and is not repaired.
        /// </summary>
        public static int ExecuteNonQuery(string query)
        {
            try
            {
                if (string.IsNullOrEmpty(query))
                {
                    throw new ArgumentException("Query parameter must be set");
                }

                using (SQLiteConnection connection = new SQLiteConnection(Shared.AppSettings.DbPath))
                {
                    SQLiteCommand command = new SQLiteCommand(connection)
                    {
                        CommandText = query
                    };

                    return command.ExecuteNonQuery();
                }
            }
            catch (Exception exception)
            {
                if (HandleException(exception))
                    return ExecuteNonQuery(query);
            }

            return 0;
        }

        /// <summary>
        /// There is no catch, so any exception from Get reaches the caller;
        /// BuildingData.GetBuilding turns that exception into null.
        /// </summary>
        public static T ReadByPrimaryId<T>(int ID) where T : new()
        {
            using (SQLiteConnection connection = new SQLiteConnection(Shared.AppSettings.DbPath))
            {
                T data = connection.Get<T>(ID);
                return data;
            }
        }

        /// <summary>
        /// Returns true only after a recognised error has been repaired. Matching compares the
        /// whole message exactly and case-sensitively, so any other wording is just logged.
        /// </summary>
        private static bool HandleException(Exception ex)
        {
            try
            {
                // If the rerun fails with the same message, the repeated CREATE TABLE or ADD fails
                // because the table or column now exists, the handler returns false and the
                // retries stop.
                if (ex.Message.Equals("no such table: Map_Task_Photo"))
                {
                    // handle recreating the table here.

                    try
                    {
                        // The repair runs on its own connection, so a failure reaches the catch and
                        // the caller does not rerun an operation that would fail the same way again.
                        using (SQLiteConnection connection = new SQLiteConnection(Shared.AppSettings.DbPath))
                            connection.Execute("CREATE TABLE Map_Task_Photo (TaskPhotoId INTEGER PRIMARY KEY UNIQUE,PhotoId INTEGER, TaskId INTEGER, EntityId INTEGER);");
                    }
                    catch { return false; }

                    return true; // retry method
                }
                else if (ex.Message.Equals("no such table: Map_Task_Note"))
                {
                    // handle recreating the table here.
                    try
                    {
                        using (SQLiteConnection connection = new SQLiteConnection(Shared.AppSettings.DbPath))
                            connection.Execute("CREATE TABLE Map_Task_Note (TaskNoteId INTEGER PRIMARY KEY UNIQUE, NoteId INTEGER, TaskId INTEGER, EntityId INTEGER);");
                    }
                    catch { return false; }

                    return true; // retry method
                }
                else if (ex.Message.Equals("table Asset has no column named IsAssetExist") || ex.Message.Equals("no such column: IsAssetExist"))
                {
                    try
                    {
                        // Both column repairs add the column with DEFAULT 0, so existing Asset
                        // rows read as 0 for it after the change.
                        using (SQLiteConnection connection = new SQLiteConnection(Shared.AppSettings.DbPath))
                            connection.Execute("ALTER TABLE Asset ADD IsAssetExist BIT NOT NULL DEFAULT (0)");
                    }
                    catch { return false; }

                    return true;
                }
                else if (ex.Message.Equals("table Asset has no column named IsAssetComplete") || ex.Message.Equals("no such column: IsAssetComplete"))
                {
                    try
                    {
                        using (SQLiteConnection connection = new SQLiteConnection(Shared.AppSettings.DbPath))
                            connection.Execute("ALTER TABLE Asset ADD IsAssetComplete BIT NOT NULL DEFAULT (0)");
                    }
                    catch { return false; }

                    return true;
                }

                // This is reached for every unrecognised message; returning false makes the caller
                // give up and return its fallback.
                Logger.LogException(string.Empty, string.Empty, ex.Message, ex, ex.StackTrace);
                return false; // it doesn't count.
            }
            catch (Exception x)
            {
                // A failure inside the handler itself is logged and treated as not repaired.
                Logger.LogException(string.Empty, string.Empty, x.Message, x, x.StackTrace);
                return false; 
            }
        }
    }
}
