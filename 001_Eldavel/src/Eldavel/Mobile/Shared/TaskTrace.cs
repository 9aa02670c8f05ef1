/*
 * Writes a row to the TaskTrace table for each task action, using text from the EnumDBAction
 * value. The two-argument overload passes a null file name to the three-argument one. Insert
 * errors are swallowed, so tracing never interrupts the caller.
 */
using Eldavel.Mobile.Data;
using System;

namespace Eldavel.Mobile.Shared
{
    public static class TaskTrace
    {
        public enum EnumDBAction
        {
            Create,
            Update,
            Complete,
            NoAccess,
            Delete,
            Trace
        }

        private const string TABLENAME = "TaskTrace";

        #region Method
        /// <summary>
        /// Maps each action to its stored text; Trace carries a label prefix, and any unlisted
        /// value gives an empty string.
        /// </summary>
        static string Action(EnumDBAction enumDBAction)
        {
            switch (enumDBAction)
            {
                case EnumDBAction.Create:
                    return "Create";
                case EnumDBAction.Update:
                    return "Update";
                case EnumDBAction.Complete:
                    return "Complete";
                case EnumDBAction.Delete:
                    return "Delete";
                case EnumDBAction.NoAccess:
                    return "NoAccess";
                case EnumDBAction.Trace:
                    return "Trace_FileName: ";
                default:
                    return "";
            }
        }
        public static void InsertTrace(int taskid, EnumDBAction enumDBAction)
        {
            InsertTrace(taskid, enumDBAction, null);
        }

        public static void InsertTrace(int taskid, EnumDBAction enumDBAction, string filename)
        {
            try
            {
                // With a file name, "_" plus the quote-escaped name and ")" follow the action
                // text; Trace with "a.jpg" stores "Trace_FileName: _a.jpg)". A null or empty name
                // stores the action text alone.
                DataService.ExecuteNonQuery(string.Format("INSERT INTO {0} (TaskID, Action) VALUES ({1}, '{2}{3}');", TABLENAME, taskid, Action(enumDBAction), string.IsNullOrEmpty(filename) ? string.Empty : "_" + filename.Replace("'", "''") + ")"));
            }
            catch
            {
            }
        }
        #endregion
    }
}
