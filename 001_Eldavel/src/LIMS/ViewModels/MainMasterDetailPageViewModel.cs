/*
 * Supplies the side menu of the main master-detail page: the user's name and email, the app
 * version, and three menu entries for sync, client or lab selection, and database export. A tapped
 * entry arrives as a Grid whose BindingContext is the menu item, and its Id chooses the action in
 * a switch. The static LoadDataAction rebuilds the menu, so its labels can be refreshed from
 * elsewhere. ClearActions sets MainMasterDetailPage's static navigation delegates to null.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Eldavel.Mobile;
using Eldavel.Mobile.Shared;
using Eldavel.Mobile.Shared.Data.LIMS;
using Eldavel.Mobile.Shared.Forms.Components.Accounts;
using Eldavel.Mobile.Shared.Forms.Components.FileSystem;
using Eldavel.Mobile.Shared.Forms.ViewModels;
using Eldavel.Mobile.Shared.Logging;
using LIMS.Views;
using LIMS.Views.Popups;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace LIMS.ViewModels
{
    public class MainMasterDetailPageViewModel : BaseViewModel
    {
        private ObservableCollection<MainMasterMenuItems> _mainMenuItems;
        public ObservableCollection<MainMasterMenuItems> MainMenuItems { get { return _mainMenuItems; } set { if (_mainMenuItems != value) { _mainMenuItems = value; OnPropertyChanged(nameof(MainMenuItems)); } } }

        public string Name => AppSettings.LocalUser?.FullName;

        public string Version => "Version " + AppSettings.AppSpecificConfig?.AppVersion;

        public string Email => AppSettings.LocalUser?.Username;

        /// <summary>
        /// The action is static and is shared by all instances. The constructor clears it before
        /// subscribing, so an invoke rebuilds only the newest menu.
        /// </summary>
        public static Action LoadDataAction { get; set; }

        public ICommand MainMenuCommand { get; set; }

        public ICommand SignOutCommand { get; set; }

        public MainMasterDetailPageViewModel()
        {
            try
            {
                if (LoadDataAction != null)
                {
                    LoadDataAction = null;
                }
                LoadDataAction += LoadData;
                LoadData();
                MainMenuCommand = new Command(OnMainMenuCommand);
                SignOutCommand = new Command(OnSignOutCommand);
            }
            catch (Exception ex)
            {
                Logger.LogException(nameof(MainMasterDetailPageViewModel), nameof(MainMasterDetailPageViewModel), ex.Message, ex, ex.StackTrace);
            }
        }

        private void LoadData()
        {
            // The menu is rebuilt as a new collection, so the bound list is replaced as a whole.
            // The Ids given here have to match the case labels in OnMainMenuCommand.
            MainMenuItems = new ObservableCollection<MainMasterMenuItems>()
            {
                new MainMasterMenuItems
                {
                   Id = 1, Image = "sync_white.png", MenuName = "Synchronise"
                },
                new MainMasterMenuItems
                {
                   Id = Constants.MAGICNUMBER_TWO, Image = "changeclient.png", MenuName = LimsUtil.IsClientLogged ? "Select Client" : "Select Lab"
                },
                new MainMasterMenuItems
                {
                  Id = Constants.MAGICNUMBER_THREE, Image = "export_db.png", MenuName = "Export DB"
                }
            };

        }

        private async void OnMainMenuCommand(object obj)
        {
            try
            {
                // The command parameter is expected to be the tapped Grid, whose BindingContext
                // holds the menu item.
                var mainMenuItems = ((obj as Grid)?.BindingContext as MainMasterMenuItems);

                // An Id that matches no case does nothing.
                switch (mainMenuItems.Id)
                {
                    case 1:
                        OnSyncClick();
                        break;
                    case 2:
                        OnSelectClient();
                        break;
                    case 3:
                        // The task is awaited, so an exception from the export is caught and
                        // logged by the handler around it.
                        await OnExportDbClickAsync();
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(nameof(MainMasterDetailPageViewModel), nameof(OnMainMenuCommand), ex.Message, ex, ex.StackTrace);
            }
        }

        private void OnSyncClick()
        {
            MainMasterDetailPage.PushPageAction?.Invoke(new SyncPage());
        }

        private void OnSelectClient()
        {
            // PresentAction runs before the popup opens. PushAsync is not awaited, so it finishes
            // on its own.
            MainMasterDetailPage.PresentAction?.Invoke();
            PopupNavigation.Instance.PushAsync(new SelectOrgPopup());
        }

        private async Task OnExportDbClickAsync()
        {
            await ExportFiles.ExportDataAsync();
            // PresentAction runs only after the export has finished. If the export throws, it is
            // skipped.
            MainMasterDetailPage.PresentAction?.Invoke();
        }

        private async void OnSignOutCommand(object obj)
        {
            try
            {
                // PresentAction runs before sign-out starts, and any failure in either step is
                // logged.
                MainMasterDetailPage.PresentAction?.Invoke();
                await SignOut.StartAsync();
            }
            catch (Exception ex)
            {
                Logger.LogException(nameof(MainMasterDetailPageViewModel), nameof(OnSignOutCommand), ex.Message, ex, ex.StackTrace);
            }
        }

        public static void ClearActions()
        {
            ClearActions(true);
        }

        /// <summary>
        /// With clearNavigation set to false the method changes nothing. The parameterless overload
        /// always clears the three delegates.
        /// </summary>
        public static void ClearActions(bool clearNavigation)
        {
            if (clearNavigation)
            {
                MainMasterDetailPage.PushPageAction = null;
                MainMasterDetailPage.PresentAction = null;
                MainMasterDetailPage.PopPageAction = null;
            }
        }
    }

    public class MainMasterMenuItems
    {
        public int Id { get; set; }

        public string Image { get; set; }

        public string MenuName { get; set; }

    }
}
