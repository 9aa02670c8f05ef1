namespace Eldavel.Mobile.Models
{
    /// <summary>
    /// Values of Task.TaskStatusID: 1 started, 2 completed, 3 completed with no access; anything
    /// else counts as not started.
    /// </summary>
    public enum TaskStatus
    {
        NotStarted = 0,
        Process = 1,
        Completed = 2,
        CompletedWithNoAccess = 3
    }
}
