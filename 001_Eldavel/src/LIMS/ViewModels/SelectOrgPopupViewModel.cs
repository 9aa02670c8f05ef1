/*
 * Backs a popup where the user picks the client or lab to work under. The constructor fills the
 * list from LimsUtil.Orgs and preselects the entry whose OrgID matches LimsUtil.SelectedOrg.
 * Confirming stores the choice through LimsUtil.UpdateSelectedClient, invokes
 * SamplesPageViewModel.LoadDataAction so the samples page reloads, and closes the popup.
 * Cancelling only closes it.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

using Xamarin.Forms;
using Rg.Plugins.Popup.Services;
using Eldavel.Mobile.Shared.Forms.ViewModels;
using Eldavel.Mobile.Shared.Logging;
using Eldavel.Mobile.Shared.Data.LIMS;
using Eldavel.Mobile.Shared.Models.LIMS;
using Eldavel.Mobile.Shared.Forms.Interfaces;
using Eldavel.Mobile;

namespace LIMS.ViewModels
{
    public class SelectOrgPopupViewModel:BaseViewModel
    {
        #region ***                   --- Private member data ---              ***
        private ObservableCollection<Organisation> _orgs;
        private Organisation _selectedOrg;
        private bool _isCancelVisible;
        private string _title;
        #endregion
        #region ***************--- Properties -----------
        /// <summary>
        /// Set once in LoadData to "Select Client" or "Select Lab", depending on
        /// LimsUtil.IsClientLogged.
        /// </summary>
        public string Title
        {
            get { return _title; }
            set 
            {
                if (_title!= value)
                {
                    _title = value;
                    OnPropertyChanged(nameof(Title));
                }
            }
        }
        public ObservableCollection<Organisation> Orgs
        {
            get { return _orgs; }
            set
            {
                if (_orgs != value)
                {
                    _orgs = value;
                    OnPropertyChanged(nameof(Orgs));
                }
            }
        }
        /// <summary>
        /// Null assignments are ignored, so once an organisation is chosen the list cannot clear
        /// it. OnSelect's null branch is reached only when nothing was ever selected.
        /// </summary>
        public Organisation SelectedOrg
        {
            get { return _selectedOrg; }
            set
            {
                if (_selectedOrg != value && value != null)
                {
                    _selectedOrg = value;
                    OnPropertyChanged(nameof(SelectedOrg));
                }
            }
        }
        /// <summary>
        /// True only if an organisation was already selected when the popup opened, so a first-time
        /// choice cannot be dismissed without picking one.
        /// </summary>
        public bool IsCancelVisible
        {
            get { return _isCancelVisible; }
            set
            {
                if (_isCancelVisible != value)
                {
                    _isCancelVisible = value;
                    OnPropertyChanged(nameof(IsCancelVisible));
                }
            }
        }
        public ICommand SelectCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        #endregion

        #region ***                   --- Constructor(s) ---               ***
        public SelectOrgPopupViewModel()
        {
            try
            {
                SelectCommand = new Command(OnSelect);
                CancelCommand = new Command(OnCancelClicked);
                LoadData();
            }
            catch (Exception e) when (e != null)
            {
                Logger.LogException(nameof(SelectOrgPopupViewModel), nameof(SelectOrgPopupViewModel), e.Message, e, e.StackTrace);
            }
        }
        #endregion
        #region ***************--- Method ----------------
        private void LoadData()
        {
            Title = LimsUtil.IsClientLogged ? "Select Client" : "Select Lab";
            // The entries of LimsUtil.Orgs are copied into a new collection; the popup's list is
            // not the source collection itself.
            Orgs = new ObservableCollection<Organisation>(LimsUtil.Orgs);
            // Example: if LimsUtil.SelectedOrg is 7 and an entry has OrgID 7, that entry is
            // preselected and Cancel shows. If no entry matches, SelectedOrg stays null and Cancel
            // is hidden.
            SelectedOrg = Orgs.FirstOrDefault(x => x.OrgID == LimsUtil.SelectedOrg);
            IsCancelVisible = SelectedOrg != null ? true : false;
        }

        private void OnCancelClicked(object obj)
        {
            try
            {
                // PopAsync is not awaited, so only exceptions thrown before it returns its task
                // reach this catch.
                PopupNavigation.Instance.PopAsync(true);
            }
            catch (Exception e) when (e != null)
            {
                Logger.LogException(nameof(SelectOrgPopupViewModel), nameof(OnCancelClicked), e.Message, e, e.StackTrace);
            }
        }

        private void OnSelect(object obj)
        {
            try
            {
                if (SelectedOrg != null)
                {
                    // The new organisation is stored before the samples page reloads, so anything
                    // the reload reads from LimsUtil already sees the new choice.
                    LimsUtil.UpdateSelectedClient(SelectedOrg.OrgID);
                    SamplesPageViewModel.LoadDataAction?.Invoke();
                    PopupNavigation.Instance.PopAsync(true);
                }
                else
                {
                    // Alert text is Constants.ALERT_SELECTANYLABORCLIENT filled with "Client" or
                    // "Lab", using the same test as the title.
                    DependencyService.Get<INotification>().Alert(StringExtensions.Format(Constants.ALERT_SELECTANYLABORCLIENT, LimsUtil.IsClientLogged ? "Client" : "Lab"), TSpan.TShort);
                }
            }
            catch (Exception e) when (e != null)
            {
                Logger.LogException(nameof(SelectOrgPopupViewModel), nameof(OnSelect), e.Message, e, e.StackTrace);
            }
        }
        #endregion
    }
}
