/*
 * Asynchronous contract, generic over a response payload T and an upload payload J, for counting
 * and fetching tasks since a sync date and sending completed work.
 */
using System.Threading.Tasks;

namespace Eldavel.Mobile.Shared.Api.Base
{
    public interface ISyncService<T, J>
    {
        Task<ServiceResponse<int>> GetNewTaskCountAsync(string lastSyncDate);
        string GetReportViewAsync(string data);
        Task<ServiceResponse<T>> GetLatestTasksAsync(string lastSyncDate, int[] taskIds);
        Task<ServiceResponse<T>> SendCompletedTaskAsync(J uploadData);
    }
}
