/*
 * Picks the app's first page: after loading the XAML and setting up menu navigation, it opens the
 * login page when no local user is stored and the master-detail page otherwise, and falls back to
 * login on any startup exception.
 */
using Eldavel.Mobile.Shared.Data;
using Eldavel.Mobile.Shared.Forms;
using Eldavel.Mobile.Shared.Forms.Components.Accounts.Views;
using Eldavel.Mobile.Shared.Logging;
using LIMS.Helpers;
using LIMS.ViewModels;
using LIMS.Views;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LIMS
{
    public partial class App : Application
    {
        public App()
        {
            try
            {
                InitializeComponent();
                // The navigation helper is assigned before either start page is built, so it is
                // already set if a page constructor reads it.
                Util.ImenuNavigation = new MenuNavigation();

                if (!AccountData.HasLocalUser())
                {
                    Application.Current.MainPage = new LoginPage();
                }
                else
                {
                    Application.Current.MainPage = new MainMasterDetailPage();
                }
            }
            catch (Exception ex)
            {
                // Startup exceptions are logged and not rethrown; the login page is shown instead so
                // the app does not open on a blank screen.
                Logger.LogException(nameof(App), nameof(App), ex.Message, ex, ex.StackTrace);
                Application.Current.MainPage = new LoginPage();
            }
        }

        /// <summary>
        /// The lifecycle hooks are empty; start, sleep and resume do nothing.
        /// </summary>
        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
