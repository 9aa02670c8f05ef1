using System;
using Eldavel.Mobile.Data;
using Eldavel.Mobile.Shared.Data.Base;
using Eldavel.Mobile.Shared.Logging;
using Eldavel.Mobile.Shared.Models.Manager;

namespace Eldavel.Mobile.Shared.Data
{
    /// <summary>
    /// The e-learning tables: Training (one row per course, its status in Result), the course
    /// authorizations and their logs, and UserCourseStatus, the tokens whose completed course
    /// could not be sent yet.
    /// </summary>
    public static class TrainingData
    {
        private const string CLASSNAME = "TrainingData";
        private const string STATUS_COMPLETED = "Completed";

        /// <summary>
        /// Queues the token for sending again; a token queued twice keeps one row.
        /// </summary>
        public static void InsertUserCourseStatus(Guid token)
        {
            Execute(nameof(InsertUserCourseStatus), "INSERT OR REPLACE INTO UserCourseStatus (AuthorizationToken, CreatedDatetime) VALUES (?, ?)", token, DateTime.Now);
        }

        public static void InsertCourseUserLog(CourseUserLog log)
        {
            DataService.ExecuteInsert(log);
        }

        public static void InsertOrReplaceCourseAuthorization(CourseAuthorization authorization)
        {
            DataService.ExecuteInsertOrReplace(authorization);
        }

        public static void UpdateCourseAuthorization(Guid token, UserCourseStatus status)
        {
            Execute(nameof(UpdateCourseAuthorization), "UPDATE CourseAuthorization SET UserCourseStatusId = ? WHERE AuthorizationToken = ?", status, token);
        }

        /// <summary>
        /// Returns the course's status text as stored, e.g. "Not Started", or null when the course
        /// is not stored.
        /// </summary>
        public static string TrainingStatus(int courseId)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(AppSettings.DbPath))
                {
                    return connection.ExecuteScalar<string>("SELECT Result FROM Training WHERE CourseId = ?", courseId);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(CLASSNAME, nameof(TrainingStatus), ex.Message, ex, ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Marks the course as started, once the user has opened it.
        /// </summary>
        public static void UpdateTrainingStatus(int courseId)
        {
            Execute(nameof(UpdateTrainingStatus), "UPDATE Training SET Result = ? WHERE CourseId = ?", UserCourseStatus.Started.ToString(), courseId);
        }

        /// <summary>
        /// Marks the course as completed, whether passed or failed; the result itself is kept on
        /// the course authorization.
        /// </summary>
        public static void CourseCompleted(int courseId)
        {
            Execute(nameof(CourseCompleted), "UPDATE Training SET Result = ? WHERE CourseId = ?", STATUS_COMPLETED, courseId);
        }

        /// <summary>
        /// Runs one statement with its values as parameters on its own connection, as DataService
        /// does; an error is logged, not thrown.
        /// </summary>
        private static void Execute(string methodName, string query, params object[] args)
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(AppSettings.DbPath))
                {
                    connection.Execute(query, args);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(CLASSNAME, methodName, ex.Message, ex, ex.StackTrace);
            }
        }
    }
}
