using Eldavel.Mobile.Shared.Forms.Interfaces;
using LIMS.Views;
using Xamarin.Forms;

namespace LIMS.Helpers
{
    /// <summary>
    /// Lets the shared screens (sign-in) move to the LIMS pages they cannot name.
    /// </summary>
    public class MenuNavigation : IMenuNavigation
    {
        public void StartAct(ActivityList activity)
        {
            if (activity == ActivityList.Main)
                Application.Current.MainPage = new MainMasterDetailPage();
        }
    }
}
