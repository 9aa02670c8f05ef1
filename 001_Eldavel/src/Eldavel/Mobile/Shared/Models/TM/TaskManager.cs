// The task manager syncs the same shapes as the monitoring visit (TMSync and TMTaskService use
// Models.LMV and LvmSyncData), so this namespace holds no type of its own; ManagerService and
// NotificationService import it.
namespace Eldavel.Mobile.Shared.Models.TM
{
}
