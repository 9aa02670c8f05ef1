namespace Eldavel.Mobile.Shared.Models.Manager
{
    /// <summary>
    /// Kind of a notification; stored and sent as its number (NotificationServiceModel.NotificationTypeId).
    /// </summary>
    public enum NotificationType
    {
        Course,
        Qualification,
        Report,
        Alert,
        Html,
        Html_Source
    }

    /// <summary>
    /// The user's state on a course, kept in CourseAuthorization.UserCourseStatusId.
    /// </summary>
    public enum UserCourseStatus
    {
        Started,
        Passed,
        Failed
    }
}
