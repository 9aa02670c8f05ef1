/*
 * Stores and reads local notification data through DataService with hand-built SQL: the
 * notifications themselves, their content and template definitions, and device notification
 * tokens. AddNotification writes each notification with an absolute expiry time in the
 * NotificationLifeTime column, and DeleteExpiredNotifications later compares that column with the
 * current time to purge old rows. Text values have their single quotes doubled before they go into
 * the statements, either inline or through OverrideSingleQuote.
 */
using Eldavel.Mobile.Data;
using Eldavel.Mobile.Shared.Models.Manager;
using Eldavel.Mobile.Shared.Models.Manager.ApiModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Eldavel.Mobile.Shared.Data.Manager
{
    public class NotificationData
    {
        public static void AddNotification(NotificationServiceModel notificationServiceModel)
        {
            // Default life time
            var notificationLifeTime = Constants.CLEANINGBACKUPDATA_DAYS * Constants.ONEDAYMINUTES;

            // If a notification life time is stated in the additional fields, use it
            if (notificationServiceModel.AdditionalKeyValuePairs != null &&
                notificationServiceModel.AdditionalKeyValuePairs.TryGetValue("NotificationLifeTime", out var lifeTime))
            {
                // The stated value is read as minutes, the same unit as the default, and replaces
                // the default outright.
                notificationLifeTime = lifeTime.ToInt32();
            }

            // NotificationLifeTime holds an expiry timestamp, not a duration: CreatedDatetime plus
            // the lifetime in minutes, so a 60-minute lifetime on a notification created at 10:00
            // stores 11:00. INSERT OR REPLACE lets a repeated NotificationId overwrite the earlier
            // row.
            DataService.ExecuteNonQuery(
                $"INSERT OR REPLACE INTO Notifications (NotificationId, Title, Description, Tag, CreatedDatetime, NotificationTypeId, JsonAdditionalKeyValuePairs, AdditionalData, NotificationLifeTime) " +
                $"VALUES ('{notificationServiceModel.NotificationId}', '{notificationServiceModel.Title?.Replace("'", "''")}', '{notificationServiceModel.Description.OverrideSingleQuote()}', '{notificationServiceModel.Tag?.Replace("'", "''")}', '{notificationServiceModel.CreatedDatetime.ToDateTimeString(Constants.FORMAT_DATETIMESYNC)}', {notificationServiceModel.NotificationTypeId}, '{notificationServiceModel.JsonAdditionalKeyValuePairs.OverrideSingleQuote()}', '{notificationServiceModel.AdditionalData.OverrideSingleQuote()}', '{notificationServiceModel.CreatedDatetime.AddMinutes(notificationLifeTime).ToDateTimeString(Constants.FORMAT_DATETIMESYNC)}')");
        }

        public static void DeleteExpiredNotifications()
        {
            // Rows whose stored expiry is strictly earlier than the current local time are
            // deleted; both sides are written with FORMAT_DATETIMESYNC so DATETIME compares them
            // alike.
            DataService.ExecuteNonQuery(
                "DELETE FROM Notifications WHERE DATETIME('" + DateTime.Now.ToDateTimeString(Constants.FORMAT_DATETIMESYNC) +
                "') > DATETIME(NotificationLifeTime)");
        }

        public static IEnumerable<Notification> Notifications =>
            DataService.ExecuteQuery<Notification>("SELECT * FROM Notifications");

        public static Notification NotificationDetail(Guid notificationId) =>
            DataService
                .ExecuteQuery<Notification>(
                    $"SELECT * FROM Notifications WHERE NotificationId = '{notificationId}'").FirstOrDefault();

        public static void UpdateAdditionalData(Guid notificationId, string additionalData)
        {
            DataService.ExecuteNonQuery(
                $"UPDATE Notifications SET AdditionalData = '{additionalData.OverrideSingleQuote()}' WHERE NotificationId = '{notificationId}'");
        }

        public static bool HasAdditionalData(int contentId)
        {
            // FirstOrDefault gives false when no content row has this ID.
            return DataService.ExecuteQuery<bool>(
                    $"SELECT HasAdditionalData FROM sys_NotificationContent WHERE NotificationContentID = {contentId}")
                .FirstOrDefault();
        }

        public static NotificationContentTable NotificationContent(int contentId)
        {
            var list = DataService.ExecuteQuery<NotificationContentTable>(
                    $"SELECT * FROM sys_NotificationContent WHERE NotificationContentID = {contentId}");
            // The null-conditional also returns null when ExecuteQuery itself yields null, not
            // only when nothing matches.
            return list?.FirstOrDefault();
        }

        public static NotificationTemplateTable NotificationTemplate(int templateId) =>
            DataService.ExecuteQuery<NotificationTemplateTable>(
                $"SELECT * FROM sys_NotificationTemplate WHERE NotificationTemplateID = {templateId}").FirstOrDefault();

        public static void InsertOrReplaceNotificationContent(NotificationContentTable notificationContent) =>
            DataService.ExecuteInsertOrReplace(notificationContent);

        public static void InsertOrReplaceNotificationTemplate(NotificationTemplateTable notificationTemplate) =>
            DataService.ExecuteInsertOrReplace(notificationTemplate);

        public static void InsertAppNotificationToken(App_NotificationToken notificationToken)
        {
            // Only the token and its creation time are written; under INSERT OR REPLACE a clash on
            // a unique key replaces the existing row.
            DataService.ExecuteNonQuery(
                $"INSERT OR REPLACE INTO App_NotificationToken ( Token, CreatedDatetime) " +
                $"VALUES ('{notificationToken.Token?.Replace("'", "''")}', '{notificationToken.CreatedDatetime.ToDateTimeString(Constants.FORMAT_DATETIMESYNC)}')");
        }

        public static bool IsNotificationExists(Guid id) =>
            DataService.ExecuteScalar<int>($"SELECT COUNT(*) FROM Notifications WHERE NotificationId = '{id}'") > 0;

        /// <summary>
        /// A null query result becomes an empty list, unlike NotificationPrimaryDataTemplates
        /// below, which returns the query result as is.
        /// </summary>
        public static List<NotificationContentPrimaryDataTable> NotificationPrimaryDataContents =>
            DataService.ExecuteQuery<NotificationContentPrimaryDataTable>(
                $"SELECT NotificationContentID, LastUpdateDateTime FROM sys_NotificationContent") ??
            new List<NotificationContentPrimaryDataTable>();

        public static List<NotificationTemplatePrimaryDataTable> NotificationPrimaryDataTemplates =>
            DataService.ExecuteQuery<NotificationTemplatePrimaryDataTable>(
                $"SELECT NotificationTemplateID, LastUpdateDateTime FROM sys_NotificationTemplate");
    }
}
