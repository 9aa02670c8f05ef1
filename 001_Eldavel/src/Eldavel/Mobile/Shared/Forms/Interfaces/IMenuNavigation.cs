/*
 * Platform navigation hook that moves the app to an ActivityList destination.
 */
namespace Eldavel.Mobile.Shared.Forms.Interfaces
{
    public interface IMenuNavigation
    {
        void StartAct(ActivityList activity);
    }
}
