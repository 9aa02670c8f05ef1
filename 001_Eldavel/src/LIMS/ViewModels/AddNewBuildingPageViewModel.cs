/*
 * Drives the form that records a site and building in the building history. The user types into a
 * site box and a building box, each backed by a suggestion list that can be picked from. Typing
 * runs SiteChanged or BuildingChanged, which look up matches through SampleData. Picking a
 * suggestion replaces SelectedSite or SelectedBuilding with the stored record, so its id is saved;
 * editing the text again resets the id to zero. Save checks the required fields through
 * Validation, writes a MapRecord, then pops the page and refreshes AddJobPageViewModel's list.
 * Cancel does the same without writing anything.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows.Input;
using Eldavel.Mobile;
using Eldavel.Mobile.Shared.Data.LIMS;
using Eldavel.Mobile.Shared.Forms.Interfaces;
using Eldavel.Mobile.Shared.Forms.ViewModels;
using Eldavel.Mobile.Shared.Logging;
using Eldavel.Mobile.Shared.Models.LIMS;
using LIMS.Views;
using Xamarin.Forms;

namespace LIMS.ViewModels
{
    /// <summary>
    /// AddNewBuildingPageViewModel class
    /// </summary>
    public class AddNewBuildingPageViewModel : BaseViewModel
    {
        #region Private Constants
        // Class name
        private const string ADDNEWBUILDINGPAGEVIEWMODEL = "AddNewBuildingPageViewModel";
        #endregion

        #region Private class level variables.
        /// <summary>
        /// These two flags control the site and building suggestion lists. Visiblity clears both,
        /// and a lookup sets one of them again only when it finds matches.
        /// </summary>
        private bool _isSiteVisible;
        private bool _isBuildingVisible;
        private string _siteName;
        private string _buildingName;
        /// <summary>
        /// The organisation is set once in LoadData. Validation rejects a save while it is null.
        /// </summary>
        private Organisation _selectedOrg;
        private string _title;
        private string _client;
        private bool _isErrorMsg;
        private string _errorMsg;
        private string _companyName;
        private string _clientName;
        private string _clientTitle;
        private string _customer;
        /// <summary>
        /// The latest site matches, or just the picked site. BuildingChanged takes its site ids
        /// from this collection, so it must be non-empty for buildings to be searched.
        /// </summary>
        private ObservableCollection<Site> _sites;
        private ObservableCollection<Organisation> _organisation;
        private ObservableCollection<Building> _buildings;
        #endregion

        #region Public variable
        public string Title
        {
            get { return _title; }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    OnPropertyChanged("Title");
                }
            }
        }
        public string ClientTitle
        {
            get { return _clientTitle; }
            set
            {
                if (_clientTitle != value)
                {
                    _clientTitle = value;
                    OnPropertyChanged("ClientTitle");
                }
            }
        }

        public string Client
        {
            get { return _client; }
            set
            {
                if (_client != value)
                {
                    _client = value;
                    OnPropertyChanged("Client");
                }
            }
        }
        public bool IsSiteVisible
        {
            get { return _isSiteVisible; }
            set
            {
                if (_isSiteVisible != value)
                {
                    _isSiteVisible = value;
                    OnPropertyChanged("IsSiteVisible");
                }
            }
        }
        public bool IsBuildingVisible
        {
            get { return _isBuildingVisible; }
            set
            {
                if (_isBuildingVisible != value)
                {
                    _isBuildingVisible = value;
                    OnPropertyChanged("IsBuildingVisible");
                }
            }
        }        
        public string SiteName
        {
            get { return _siteName; }
            set
            {
                if (_siteName != value)
                {
                    _siteName = value;
                    OnPropertyChanged("SiteName");
                }
            }
        }
        public string BuildingName
        {
            get { return _buildingName; }
            set
            {
                if (_buildingName != value)
                {
                    _buildingName = value;
                    OnPropertyChanged("BuildingName");
                }
            }
        }
        public string CompanyName
        {
            get { return _companyName; }
            set
            {
                if (_companyName != value)
                {
                    _companyName = value;
                    OnPropertyChanged("CompanyName");
                }
            }
        }
        public string ClientName
        {
            get { return _clientName; }
            set
            {
                if (_clientName != value)
                {
                    _clientName = value;
                    OnPropertyChanged("ClientName");
                }
            }
        }
        public ObservableCollection<Site> Sites
        {
            get { return _sites; }
            set
            {
                if (_sites != value)
                {
                    _sites = value;
                    OnPropertyChanged("Sites");
                }
            }
        }
        public ObservableCollection<Building> Buildings
        {
            get { return _buildings; }
            set
            {
                if (_buildings != value)
                {
                    _buildings = value;
                    OnPropertyChanged("Buildings");
                }
            }
        }
        /// <summary>
        /// Visiblity runs before the equality check, so every assignment hides both suggestion
        /// lists, even when the value does not change.
        /// </summary>
        public Organisation SelectedOrg
        {
            get { return _selectedOrg; }
            set
            {
                Visiblity();
                if (_selectedOrg != value)
                {
                    _selectedOrg = value;
                    OnPropertyChanged("SelectedOrg");
                }
            }
        }
        public ObservableCollection<Organisation> Organisations
        {
            get { return _organisation; }
            set
            {
                if (_organisation != value)
                {
                    _organisation = value;
                    OnPropertyChanged("Organisations");
                }
            }
        }
        public bool IsErrorMsg
        {
            get { return _isErrorMsg; }
            set
            {
                if (_isErrorMsg != value)
                {
                    _isErrorMsg = value;
                    OnPropertyChanged("IsErrorMsg");
                }
            }
        }        
        public string Customer
        {
            get { return _customer; }
            set
            {
                if (_customer != value)
                {
                    _customer = value;
                    OnPropertyChanged("Customer");
                }
            }
        }
        public string ErrorMsg
        {
            get { return _errorMsg; }
            set
            {
                if (_errorMsg != value)
                {
                    _errorMsg = value;
                    OnPropertyChanged("ErrorMsg");
                }
            }
        }


        /// <summary>
        /// LoadData creates these as empty objects so the change handlers can read and write their
        /// names and ids before anything is picked.
        /// </summary>
        public Site SelectedSite { get; set; }
        public Building SelectedBuilding { get; set; }
        public ICommand SelectedSiteCommand { get; set; }
        public ICommand SelectedBuildingCommand { get; set; }
        public ICommand SiteChangedCommand { get; set; }
        public ICommand BuildingChangedCommand { get; set; }

        #endregion

        #region Action Items
        /// <summary>
        /// The constructor clears this static action and nothing in this class assigns it a
        /// handler.
        /// </summary>
        public static Action<int> LoadDataAction { get; set; }
        #endregion

        public ICommand SaveCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public ICommand ControlFocusedCommand { get; set; }

        /// <summary>
        /// This flag starts true. Savefunction clears it just before calling Validation, and
        /// Validation sets it back to true when it finishes. A call to Validation made without that
        /// clearing returns false without checking anything.
        /// </summary>
        bool _isSave = true;
        public AddNewBuildingPageViewModel()
        {
            // Setting the static action to null drops any handler left from an earlier instance.
            if (LoadDataAction != null)
            {
                LoadDataAction = null;
            }
            SiteChangedCommand = new Command(this.SiteChanged);
            BuildingChangedCommand = new Command(this.BuildingChanged);
            SelectedSiteCommand = new Command(this.OnSiteSelected);
            SelectedBuildingCommand = new Command(this.OnBuildingSelected);
            ControlFocusedCommand = new Command(this.OnControlFocused);
            this.SaveCommand = new Command(OnSaveClicked);
            this.CancelCommand = new Command(OnCancelClicked);
            // The form starts with the organisation and labels filled in, and with empty site and
            // building selections.
            LoadData();
        }

        /// <summary>
        /// This method is used to bind data
        /// </summary>
        private void LoadData()
        {
            SelectedSite = new Site();
            SelectedBuilding = new Building();
            // The label depends on whether a client is logged in: "Client Name" if so, otherwise
            // "Lab". ClientTitle below uses the same rule.
            Client = LimsUtil.IsClientLogged ? "Client Name" : "Lab";
            Organisations = new ObservableCollection<Organisation>(LimsUtil.Orgs);
            // If the stored org id matches no organisation, SelectedOrg is null and the names stay
            // empty; Validation then reports the missing organisation on save.
            SelectedOrg = Organisations.FirstOrDefault(x => x.OrgID == LimsUtil.SelectedOrg);                        
            CompanyName = SelectedOrg?.CompanyName;
            ClientTitle = LimsUtil.IsClientLogged ? "Client Name" : "Lab";
            ClientName = SelectedOrg?.CompanyName;
        }

        /// <summary>
        /// This method is used to add site item to site textbox.
        /// </summary>
        /// <param name="obj"></param>
        private void OnSiteSelected(object obj)
        {
            try
            {
                // The picked Site becomes SelectedSite, so its real SiteId is kept for the saved
                // record.
                SelectedSite = (obj as Grid).BindingContext as Site;                
                // The suggestions are narrowed to the picked site, so BuildingChanged later
                // searches buildings of this site only.
                Sites = new ObservableCollection<Site>() { SelectedSite };
                SiteName = SelectedSite.SiteName;
                IsSiteVisible = false;
            }
            catch (Exception exception) when (exception != null)
            {
                Logger.LogException(ADDNEWBUILDINGPAGEVIEWMODEL, "OnSiteSelected", exception.Message, exception, exception.StackTrace);
            }
        }

        /// <summary>
        /// This method is used to get the site details based on vlue from textbox.
        /// </summary>
        /// <param name="obj"></param>
        private void SiteChanged(object obj)
        {
            try
            {
                // The raw text is compared with the stored name before trimming. Any difference,
                // including only added spaces such as "North " against "North", zeroes the site id
                // and the building id and clears the building box. This is because typed text no
                // longer refers to a picked record.
                if (SelectedSite.SiteName != (obj == null ? null : obj.ToString()))
                {
                        SelectedSite.SiteId = SelectedBuilding.BuildingId = 0;
                        if (!string.IsNullOrEmpty(BuildingName))
                        {
                            BuildingName = string.Empty;
                        }
                }
                // The trimmed text is stored, so later comparisons and lookups use it without
                // surrounding spaces.
                SelectedSite.SiteName = obj == null ? null : obj.ToString().Trim();

                Visiblity();
                // Blank text skips the lookup and leaves Sites as it was, with the list hidden.
                if (!string.IsNullOrWhiteSpace(SelectedSite.SiteName))
                {                    
                    Sites = new ObservableCollection<Site>(SampleData.GetSites(SelectedSite));
                    IsSiteVisible = Sites.Any();
                }
            }
            catch (Exception exception) when (exception != null)
            {
                Logger.LogException(ADDNEWBUILDINGPAGEVIEWMODEL, "SiteChanged", exception.Message, exception, exception.StackTrace);
            }
        }

        /// <summary>
        /// This method is used to add building item to building textbox.
        /// </summary>
        /// <param name="obj"></param>
        private void OnBuildingSelected(object obj)
        {
            try
            {
                // The picked Building replaces SelectedBuilding, so its BuildingId goes into the
                // saved record.
                SelectedBuilding = (obj as Grid).BindingContext as Building;
                Buildings = new ObservableCollection<Building>() { SelectedBuilding };
                BuildingName = SelectedBuilding.BuildingName;
                IsBuildingVisible = false;
            }
            catch (Exception exception) when (exception != null)
            {
                Logger.LogException(ADDNEWBUILDINGPAGEVIEWMODEL, "OnBuildingSelected", exception.Message, exception, exception.StackTrace);
            }
        }

        /// <summary>
        /// This method is used to get the buildings details based on vlue from textbox.
        /// </summary>
        /// <param name="obj"></param>
        private void BuildingChanged(object obj)
        {
            try
            {
                // As with sites, any change in the raw text drops the picked building's id. A
                // typed name is then saved with id zero.
                if (SelectedBuilding.BuildingName != (obj == null ? null : obj.ToString()))
                {
                    SelectedBuilding.BuildingId = 0;
                }
                SelectedBuilding.BuildingName = obj == null ? null : obj.ToString().Trim();

                Visiblity();
                // Buildings are searched only when at least one site is known and the building
                // text is not blank.
                if (Sites != null && Sites.Any() && !string.IsNullOrWhiteSpace(SelectedBuilding.BuildingName))
                {
                    // This collects the ids of every listed site whose name matches the current
                    // site name, joined with commas. For example, sites 4 and 9 both named "North"
                    // give "4,9". If none match, the string is empty and no lookup is made.
                    string siteIds =
                        string.Join<int>(',', Sites
                            .Where(x => x.SiteName.EqualTo(SelectedSite.SiteName))
                            .Select(x => x.SiteId));
                    if (!string.IsNullOrEmpty(siteIds))
                    {
                        var buildings = SampleData.GetBuildings(siteIds);
                        if (buildings.Any())
                        {
                            // A non-zero id means a picked building whose text has not changed, so
                            // the list is narrowed to that one building. Otherwise buildings whose
                            // names contain the typed text are listed.
                            Buildings = SelectedBuilding.BuildingId != 0
                                ? new ObservableCollection<Building>(buildings?.Where(i => i.BuildingId == SelectedBuilding.BuildingId))
                                : new ObservableCollection<Building>(buildings?.Where(i => i.BuildingName.StringContains(SelectedBuilding.BuildingName)));

                            // If the lookup returns no buildings at all, this step is skipped and
                            // the list stays hidden.
                            IsBuildingVisible = Buildings.Any();
                        }
                    }
                }
            }
            catch (Exception exception) when (exception != null)
            {
                Logger.LogException(ADDNEWBUILDINGPAGEVIEWMODEL, "BuildingChanged", exception.Message, exception, exception.StackTrace);
            }
        }

        /// <summary>
        /// This method is used to cancel new building page.
        /// </summary>
        /// <param name="obj"></param>
        private static void OnCancelClicked(object obj)
        {
            try
            {
                // The page is popped before the history list is reloaded, and then a short
                // "nothing saved" notice is shown.
                MainMasterDetailPage.PopPageAction?.Invoke();
                AddJobPageViewModel.LoadDataAction?.Invoke();
                DependencyService.Get<INotification>().Alert(Constants.ALERT_NOTHINGSAVED, TSpan.TShort);
            }
            catch (Exception exception) when (exception != null)
            {
                Logger.LogException(ADDNEWBUILDINGPAGEVIEWMODEL, "OnCancelClicked", exception.Message, exception, exception.StackTrace);
            }
        }

        /// <summary>
        /// This method is used to call the visibilty method when control on textbox is focused.
        /// </summary>
        /// <param name="obj"></param>
        private void OnControlFocused(object obj)
        {
            try
            {
                Visiblity();
            }
            catch (Exception exception) when (exception != null)
            {
                Logger.LogException(ADDNEWBUILDINGPAGEVIEWMODEL, "OnControlFocused", exception.Message, exception, exception.StackTrace);
            }
        }

        /// <summary>
        /// This mehtod is used to validate and save the new building add it to site with site infomation.
        /// </summary>
        /// <param name="obj"></param>
        private void OnSaveClicked(object obj)
        {
            try
            {
                // On a failed validation the page stays open with the error text that Validation
                // set.
                if (Savefunction())
                {
                    MainMasterDetailPage.PopPageAction?.Invoke();
                    AddJobPageViewModel.LoadDataAction?.Invoke();
                    DependencyService.Get<INotification>().Alert(Constants.MSG_RECORDSAVED, TSpan.TLong);
                }
            }
            catch (Exception exception) when (exception != null)
            {
                Logger.LogException(ADDNEWBUILDINGPAGEVIEWMODEL, "OnSaveClicked", exception.Message, exception, exception.StackTrace);
            }
        }

        /// <summary>
        /// This method is used to save record if values are valid.
        /// </summary>
        /// <returns></returns>
        private bool Savefunction()
        {
            // Clearing the flag lets the following Validation call actually run its checks.
            _isSave = false;
            if (Validation())
            {
                // The ids are zero for a site or building that was typed rather than picked from
                // the suggestions.
                MapRecord mapRecord = new MapRecord
                {
                    SiteId=SelectedSite.SiteId,
                    BuildingId=SelectedBuilding.BuildingId,
                    SiteName=SelectedSite.SiteName,
                    BuildingName=SelectedBuilding.BuildingName,
                    CustomerName=Customer,
                };
                SampleData.InsertOrUpdateHistoryBuilding(mapRecord);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// This method is validating the building and checks whether the fill all the data.
        /// </summary>
        /// <returns></returns>
        private bool Validation()
        {
            // Both suggestion lists are hidden before checking.
            Visiblity();
            if(_isSave)
            {
                return false;
            }
            bool isValid = true;
            var errors = new StringBuilder();
            // All failing checks are collected, not just the first, and each message goes on its
            // own line. For example, an empty customer and an empty building give two lines.
            if (string.IsNullOrWhiteSpace(Customer))
            {
                isValid = false;
                errors.AppendLine(Constants.VALIDATION_CUSTOMER);
            }

            // The check uses the bound SiteName and BuildingName properties, while the saved
            // record takes the names from SelectedSite and SelectedBuilding.
            if (string.IsNullOrWhiteSpace(SiteName))
            {
                isValid = false;
                errors.AppendLine(Constants.VALIDATION_SITE);
            }

            if (string.IsNullOrWhiteSpace(BuildingName))
            {
                isValid = false;
                errors.AppendLine(Constants.VALIDATION_BUILDING);
            }
            if (SelectedOrg == null)
            {
                isValid = false;
                errors.AppendLine(Constants.VALIDATION_SELECTORG);
            }
            ErrorMsg = errors.ToString();
            // The error area is shown only when at least one message was added.
            IsErrorMsg = !string.IsNullOrEmpty(ErrorMsg);
            _isSave = true;
            return isValid;
        }

        /// <summary>
        /// This method used to reset the site and building visibilty values.
        /// </summary>
        private void Visiblity()
        {            
            // Both suggestion lists are hidden. This runs when a field gets focus, when either
            // text changes, whenever SelectedOrg is set, and at the start of Validation.
            IsSiteVisible = false;
            IsBuildingVisible = false;
        }
    }
}
