/*
 * Drives a form that creates or edits a sample record. Typed site, building, asset and area text
 * is matched against SampleData to fill suggestion lists, and a tapped suggestion becomes the
 * matching Selected* object. Saving validates every field, then writes an asset map record and
 * then the sample. The Selected* objects are the shared state: they carry the ids and names that
 * the change handlers reset and the save step reads. The constructor points the static
 * LoadDataAction at EditData and fills the type lists, so a later LoadDataAction call with a
 * sample id loads that sample into the form.
 */
using Eldavel.Mobile;
using Eldavel.Mobile.Shared.Data.LIMS;
using Eldavel.Mobile.Shared.Forms.ViewModels;
using Eldavel.Mobile.Shared.Logging;
using Eldavel.Mobile.Shared.Models.LIMS;
using LIMS.Views.Popups;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Xamarin.Forms;

namespace LIMS.ViewModels
{
    /// <summary>
    /// Add Sample Page View Model.
    /// </summary>
    public class AddSamplePageViewModel : BaseViewModel
    {
        #region Private Fields

        /// <summary>
        /// Used as both the class name and the method name in the exception log written by the
        /// constructor.
        /// </summary>
        private const string ADDSAMPLEPAGEVIEWMODEL = nameof(AddSamplePageViewModel);
        private string _title;
        private string _siteName;
        private string _buildingName;
        private string _assetName;
        private string _areaName;
        private string _spaceName;
        private string _address;
        private string _clientReference;
        private string _customer;
        private string _temperature;
        /// <summary>
        /// Picker choices start as null until the user or EditData picks one, and Validation
        /// rejects a save while any of the three is null.
        /// </summary>
        private AssetType _selectedAssetType;
        private AnalysisType _selectedAnalysis;
        private SysMatrixType _selectedMatrixType;
        /// <summary>
        /// Holds a long-date string, not a DateTime; Savefunction and Validation parse it back with
        /// ConvertDateTime and add SampleTime to get the full sample moment.
        /// </summary>
        private string _sampleDate;
        private TimeSpan _sampleTime;
        private string _errorMsg;
        /// <summary>
        /// Show flags for the four suggestion lists; Visiblity clears all four together, and each
        /// change handler turns its own one back on when results exist.
        /// </summary>
        private bool _isSiteVisible;
        private bool _isBuildingVisible;
        private bool _isAddressVisible;
        private bool _isAssetVisible;
        private bool _isAreaVisible;
        private bool _isAreaEnable;
        private bool _isSpaceEnable;
        private bool _isErrorMsg;
        /// <summary>
        /// Zero for a new sample; EditData sets it, and Validation uses it to tell the sample being
        /// edited apart from a clashing stored one.
        /// </summary>
        private int _sampleId;
        /// <summary>
        /// Asset id of the sample being edited, passed to SampleData.InsertOrUpdateData on save;
        /// stays zero when adding.
        /// </summary>
        private int _assetId;
        /// <summary>
        /// Null for a new sample, so Savefunction generates a code; EditData stores the existing
        /// code so an edit keeps it.
        /// </summary>
        private string _cocNo;
        private ObservableCollection<Site> _sites;
        private ObservableCollection<Building> _buildings;
        private ObservableCollection<Asset> _assets;
        private ObservableCollection<SysAssetArea> _assetAreas;
        private ObservableCollection<AssetType> _assetTypes;
        private ObservableCollection<AnalysisType> _analysisTypes;
        private ObservableCollection<SysMatrixType> _sysMatrixTypes;
        /// <summary>
        /// Character pools for GenerateCocNo: letters feed the three-character part and digits feed
        /// the five-character part.
        /// </summary>
        private const string ALPHABETS = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        private const string NUMBERS = "1234567890";
        #endregion Private Fields

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="AddSamplePageViewModel"/> class.
        /// </summary>
        public AddSamplePageViewModel()
        {
            // Any exception during wiring or LoadData is logged and swallowed, leaving a partly
            // set up view model instead of failing page creation.
            try
            {
                // LoadDataAction is static, so it is cleared before subscribing; afterwards only
                // the newest instance's EditData receives edit requests.
                if (LoadDataAction != null)
                {
                    LoadDataAction = null;
                }

                LoadDataAction += EditData;

                // Text-changed and focus commands rebuild or hide suggestion lists; the Selected*
                // commands below handle a tap on a suggestion row.
                ControlFocusedCommand = new Command(OnControlFocused);
                SiteChangedCommand = new Command(SiteChanged);
                BuildingChangedCommand = new Command(BuildingChanged);
                AssetChangedCommand = new Command(AssetChanged);
                AreaChangedCommand = new Command(AreaChanged);
                AreaFocusedCommand = new Command(AreaFocused);
                TemperatureChangedCommand = new Command(TemperatureChanged);

                SelectedSiteCommand = new Command(OnSiteSelected);
                SelectedBuildingCommand = new Command(OnBuildingSelected);
                SelectedAssetCommand = new Command(OnAssetSelected);
                SelectedAreaCommand = new Command(OnAreaSelected);
                SaveCommand = new Command(OnSaveClicked);
                CancelCommand = new Command(OnCancelClicked);

                // Runs after every command exists; it fills AssetTypes, AnalysisTypes and
                // SysMatrixTypes, which EditData later searches by id.
                LoadData();
            }
            catch (Exception ex) when (ex != null)
            {
                Logger.LogException(ADDSAMPLEPAGEVIEWMODEL, ADDSAMPLEPAGEVIEWMODEL, ex.Message, ex, ex.StackTrace);
            }
        }

        #endregion Constructor

        #region Public Properties

        /// <summary>
        /// Gets or sets Title
        /// </summary>
        public string Title
        {
            get { return _title; }
            set
            {
                // Each setter raises PropertyChanged only when the value really changes, so
                // assigning the same value causes no UI refresh.
                if (_title != value)
                {
                    _title = value;
                    OnPropertyChanged(nameof(this.Title));
                }
            }
        }

        /// <summary>
        /// Gets or sets client reference.
        /// </summary>
        public string ClientReference
        {
            get { return _clientReference; }
            set
            {
                if (_clientReference != value)
                {
                    _clientReference = value;
                    OnPropertyChanged(nameof(this.ClientReference));
                }
            }
        }

        /// <summary>
        /// Gets or sets client name.
        /// </summary>
        public string Customer
        {
            get { return _customer; }
            set
            {
                if (_customer != value)
                {
                    _customer = value;
                    OnPropertyChanged(nameof(this.Customer));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show grid for site names.
        /// </summary>
        public bool IsSiteVisible
        {
            get { return _isSiteVisible; }
            set
            {
                if (_isSiteVisible != value)
                {
                    _isSiteVisible = value;
                    OnPropertyChanged(nameof(this.IsSiteVisible));
                }
            }
        }

        /// <summary>
        /// Gets or sets Site Name
        /// </summary>
        public string SiteName
        {
            get { return _siteName; }
            set
            {
                if (_siteName != value)
                {
                    _siteName = value;
                    OnPropertyChanged(nameof(this.SiteName));
                }
            }
        }

        /// <summary>
        /// Gets or sets Site
        /// </summary>
        public ObservableCollection<Site> Sites
        {
            get { return _sites; }
            set
            {
                if (_sites != value)
                {
                    _sites = value;
                    OnPropertyChanged(nameof(this.Sites));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show grid for building names.
        /// </summary>
        public bool IsBuildingVisible
        {
            get { return _isBuildingVisible; }
            set
            {
                if (_isBuildingVisible != value)
                {
                    _isBuildingVisible = value;
                    OnPropertyChanged(nameof(this.IsBuildingVisible));
                }
            }
        }

        /// <summary>
        /// Gets or sets Building Name
        /// </summary>
        public string BuildingName
        {
            get { return _buildingName; }
            set
            {
                if (_buildingName != value)
                {
                    _buildingName = value;
                    OnPropertyChanged(nameof(this.BuildingName));
                }
            }
        }

        /// <summary>
        /// Gets or sets Buildings
        /// </summary>
        public ObservableCollection<Building> Buildings
        {
            get { return _buildings; }
            set
            {
                if (_buildings != value)
                {
                    _buildings = value;
                    OnPropertyChanged(nameof(this.Buildings));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show grid for site address.
        /// </summary>
        public bool IsAddressVisible
        {
            // Turned on by SiteChanged and BuildingChanged when the typed site or building has no
            // stored match, so an address can be entered for a new location; Visiblity never
            // resets it.
            get { return _isAddressVisible; }
            set
            {
                if (_isAddressVisible != value)
                {
                    _isAddressVisible = value;
                    OnPropertyChanged(nameof(this.IsAddressVisible));
                }
            }
        }

        /// <summary>
        /// Gets or sets address.
        /// </summary>
        public string Address
        {
            get { return _address; }
            set
            {
                if (_address != value)
                {
                    _address = value;
                    OnPropertyChanged(nameof(this.Address));
                }
            }
        }

        /// <summary>
        /// Gets or sets selected asset type.
        /// </summary>
        public AssetType SelectedAssetType
        {
            get { return _selectedAssetType; }
            set
            {
                // Runs before the equality check, so any pick, even of the already selected item,
                // hides every open suggestion list.
                Visiblity();
                if (_selectedAssetType != value)
                {
                    _selectedAssetType = value;
                    OnPropertyChanged(nameof(this.SelectedAssetType));
                }
            }
        }

        /// <summary>
        /// Gets or sets asset types.
        /// </summary>
        public ObservableCollection<AssetType> AssetTypes
        {
            get { return _assetTypes; }
            set
            {
                if (_assetTypes != value)
                {
                    _assetTypes = value;
                    OnPropertyChanged(nameof(this.AssetTypes));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show grid for asset names.
        /// </summary>
        public bool IsAssetVisible
        {
            get { return _isAssetVisible; }
            set
            {
                if (_isAssetVisible != value)
                {
                    _isAssetVisible = value;
                    OnPropertyChanged(nameof(this.IsAssetVisible));
                }
            }
        }

        /// <summary>
        /// Gets or sets Asset Name
        /// </summary>
        public string AssetName
        {
            get { return _assetName; }
            set
            {
                if (_assetName != value)
                {
                    _assetName = value;
                    OnPropertyChanged(nameof(this.AssetName));
                }
            }
        }

        /// <summary>
        /// Gets or sets Asset Name
        /// </summary>
        public ObservableCollection<Asset> Assets
        {
            get { return _assets; }
            set
            {
                if (_assets != value)
                {
                    _assets = value;
                    OnPropertyChanged(nameof(this.Assets));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show grid for area names.
        /// </summary>
        public bool IsAreaVisible
        {
            get { return _isAreaVisible; }
            set
            {
                if (_isAreaVisible != value)
                {
                    _isAreaVisible = value;
                    OnPropertyChanged(nameof(this.IsAreaVisible));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the area is visible or not.
        /// </summary>
        public bool IsAreaEnable
        {
            get { return _isAreaEnable; }
            set
            {
                if (_isAreaEnable != value)
                {
                    _isAreaEnable = value;
                    OnPropertyChanged(nameof(this.IsAreaEnable));
                }
            }
        }

        /// <summary>
        /// Gets or sets Area Name
        /// </summary>
        public string AreaName
        {
            get { return _areaName; }
            set
            {
                if (_areaName != value)
                {
                    _areaName = value;
                    OnPropertyChanged(nameof(this.AreaName));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the space is visible or not.
        /// </summary>
        public bool IsSpaceEnable
        {
            get { return _isSpaceEnable; }
            set
            {
                if (_isSpaceEnable != value)
                {
                    _isSpaceEnable = value;
                    OnPropertyChanged(nameof(this.IsSpaceEnable));
                }
            }
        }

        /// <summary>
        /// Gets or sets Space Name
        /// </summary>
        public string SpaceName
        {
            get { return _spaceName; }
            set
            {
                if (_spaceName != value)
                {
                    _spaceName = value;
                    OnPropertyChanged(nameof(this.SpaceName));
                }
            }
        }

        /// <summary>
        /// Gets or sets Area Name
        /// </summary>
        public ObservableCollection<SysAssetArea> AssetAreas
        {
            get { return _assetAreas; }
            set
            {
                if (_assetAreas != value)
                {
                    _assetAreas = value;
                    OnPropertyChanged(nameof(this.AssetAreas));
                }
            }
        }

        /// <summary>
        /// Gets or sets selected analysis type.
        /// </summary>
        public AnalysisType SelectedAnalysis
        {
            get
            {
                return _selectedAnalysis;
            }

            set
            {
                // Same list-hiding step as SelectedAssetType, run on every assignment.
                Visiblity();
                if (_selectedAnalysis != value)
                {
                    _selectedAnalysis = value;
                    OnPropertyChanged(nameof(this.SelectedAnalysis));
                }
            }
        }

        /// <summary>
        /// Gets or sets analysis types.
        /// </summary>
        public ObservableCollection<AnalysisType> AnalysisTypes
        {
            get { return _analysisTypes; }
            set
            {
                if (_analysisTypes != value)
                {
                    _analysisTypes = value;
                    OnPropertyChanged(nameof(this.AnalysisTypes));
                }
            }
        }

        /// <summary>
        /// Gets or sets selected Matrix type.
        /// </summary>
        public SysMatrixType SelectedMatrixType
        {
            get
            {
                return _selectedMatrixType;
            }

            set
            {
                Visiblity();
                if (_selectedMatrixType != value)
                {
                    _selectedMatrixType = value;
                    OnPropertyChanged(nameof(this.SelectedMatrixType));
                }
            }
        }

        /// <summary>
        /// Gets or sets SysMatrixTypes
        /// </summary>
        public ObservableCollection<SysMatrixType> SysMatrixTypes
        {
            get { return _sysMatrixTypes; }
            set
            {
                if (_sysMatrixTypes != value)
                {
                    _sysMatrixTypes = value;
                    OnPropertyChanged(nameof(this.SysMatrixTypes));
                }
            }
        }

        /// <summary>
        /// Gets or sets sample temperature.
        /// </summary>
        public string Temperature
        {
            get { return _temperature; }

            set
            {
                // Also runs when TemperatureChanged trims the text, since that goes through this
                // setter.
                Visiblity();
                if (_temperature != value)
                {
                    _temperature = value;
                    OnPropertyChanged(nameof(this.Temperature));
                }
            }
        }

        /// <summary>
        /// Gets or sets sample date.
        /// </summary>
        public string SampleDate
        {
            get { return _sampleDate; }

            set
            {
                Visiblity();
                if (_sampleDate != value)
                {
                    _sampleDate = value;
                    OnPropertyChanged(nameof(this.SampleDate));
                }
            }
        }

        /// <summary>
        /// Gets or sets sample time.
        /// </summary>
        public TimeSpan SampleTime
        {
            get { return _sampleTime; }

            set
            {
                Visiblity();
                if (_sampleTime != value)
                {
                    _sampleTime = value;
                    OnPropertyChanged(nameof(this.SampleTime));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether error is valid.
        /// </summary>
        public bool IsErrorMsg
        {
            // Validation sets this true whenever ErrorMsg holds any text and false when it is
            // empty.
            get { return _isErrorMsg; }
            set
             {
                    if (_isErrorMsg != value)
                    {
                        _isErrorMsg = value;
                        OnPropertyChanged(nameof(this.IsErrorMsg));
                    }
             }
        }

        /// <summary>
        /// Gets or sets error message.
        /// </summary>
        public string ErrorMsg
        {
            get { return _errorMsg; }
             set
             {
                    if (_errorMsg != value)
                    {
                    _errorMsg = value;
                    OnPropertyChanged(nameof(this.ErrorMsg));
                    }
             }
        }

        /// <summary>
        /// Gets or sets selected site.
        /// </summary>
        public Site SelectedSite { get; set; }

        /// <summary>
        /// Gets or sets selected building.
        /// </summary>
        public Building SelectedBuilding { get; set; }

        /// <summary>
        ///  Gets or sets selected asset.
        /// </summary>
        public Asset SelectedAsset { get; set; }

        /// <summary>
        ///  Gets or sets selected area.
        /// </summary>
        public SysAssetArea SelectedArea { get; set; }

        /// <summary>
        /// Reload Data Action
        /// </summary>
        public static Action<int> LoadDataAction { get; set; }

        #endregion Public Properties

        #region ICommand
        /// <summary>
        /// Gets or sets ControlFocused Command.
        /// </summary>
        public ICommand ControlFocusedCommand { get; set; }

        /// <summary>
        /// Gets or sets Selected Site Command.
        /// </summary>
        public ICommand SelectedSiteCommand { get; set; }

        /// <summary>
        /// Gets or sets Selected Building Command.
        /// </summary>
        public ICommand SelectedBuildingCommand { get; set; }

        /// <summary>
        /// Gets or sets Selected Asset Command.
        /// </summary>
        public ICommand SelectedAssetCommand { get; set; }

        /// <summary>
        /// Gets or sets Selected Area Command.
        /// </summary>
        public ICommand SelectedAreaCommand { get; set; }

        /// <summary>
        /// Gets or sets SiteChangedCommand Command.
        /// </summary>
        public ICommand SiteChangedCommand { get; set; }

        /// <summary>
        /// Gets or sets BuildingChangedCommand Command.
        /// </summary>
        public ICommand BuildingChangedCommand { get; set; }

        /// <summary>
        /// Gets or sets AssetChangedCommand Command.
        /// </summary>
        public ICommand AssetChangedCommand { get; set; }

        /// <summary>
        /// Gets or sets AreaChangedCommand Command.
        /// </summary>
        public ICommand AreaChangedCommand { get; set; }

        /// <summary>
        /// Gets or sets AreaFocusedCommand Command.
        /// </summary>
        public ICommand AreaFocusedCommand { get; set; }

        /// <summary>
        /// Gets or sets TemperatureChangedCommand Command.
        /// </summary>
        public ICommand TemperatureChangedCommand { get; set; }

        /// <summary>
        /// Gets or sets Save Command.
        /// </summary>
        public ICommand SaveCommand { get; set; }

        /// <summary>
        /// Gets or sets Cancel Command.
        /// </summary>
        public ICommand CancelCommand { get; set; }
        #endregion ICommand

        #region Private Fields

        /// <summary>
        /// Starts true; Savefunction sets it false before calling Validation, whose early return
        /// fires only while it is still true.
        /// </summary>
        private bool _isSave = true;

        #endregion Private Fields

        #region Private Methods

        /// <summary>
        /// Load Data.
        /// </summary>
        private void LoadData()
        {
            // The org popup is pushed without awaiting, so the form defaults below are set while
            // it is showing.
            if (!LimsUtil.IsOrgSelected)
            {
                PopupNavigation.Instance.PushAsync(new SelectOrgPopup());
            }

            Title = "Add Sample";
            Visiblity();
            // Empty placeholder objects let the change handlers read and write names and ids
            // without null checks; their ids start at zero.
            SelectedSite = new Site();
            SelectedBuilding = new Building();
            SelectedAsset = new Asset();
            SelectedArea = new SysAssetArea();
            IsAddressVisible = false;
            // Defaults to the current moment; the date is kept as a long-date string for display
            // and parsed back on save.
            SampleDate = DateTime.Now.ToLongDateString();
            SampleTime = DateTime.Now.TimeOfDay;
            // Copies each SampleData list into an observable collection for the pickers to bind
            // to.
            AssetTypes = new ObservableCollection<AssetType>(SampleData.AssetTypes);
            AnalysisTypes = new ObservableCollection<AnalysisType>(SampleData.GetAnalysisType);
            SysMatrixTypes = new ObservableCollection<SysMatrixType>(SampleData.GetSysMatrixType);
        }

        /// <summary>
        /// Edit Data.
        /// </summary>
        /// <param name="sampleId">Sample Id.</param>
        private void EditData(int sampleId)
        {
            // Reached through LoadDataAction with a stored sample id; it depends on LoadData
            // having already filled the type collections searched below.
            Title = "Edit Sample";
            var getSample = SampleData.Sample(sampleId);
            // Looks up the site, building, asset, area, space and address for the sample's asset
            // within its primary org.
            var getData = SampleData.GetData(getSample.AssetId, getSample.PrimaryOrgId);
            var samplDate = getSample.DateOfSample.ConvertDateTime();

            // Keeping these values makes Savefunction update the same asset and sample and reuse
            // the stored code.
            _sampleId = sampleId;
            _assetId = getSample.AssetId;
            _cocNo = getSample.CocNo;
            // Fresh Selected* objects carry the stored ids, so a change handler only zeroes them
            // if the user edits the matching text.
            SelectedSite = new Site() { SiteId = getData.SiteId, SiteName = getData.SiteName };
            SelectedBuilding = new Building() { BuildingId = getData.BuildingId, BuildingName = getData.BuildingName, SiteId = getData.SiteId };
            SelectedAsset = new Asset() { AssetId = getData.AssetId, AssetName = getData.AssetName, BuildingId = getData.BuildingId };
            SelectedArea = new SysAssetArea() { AreaName = getData.AreaName };
            // FirstOrDefault leaves a picker null when the stored id is not in the list, which
            // Validation then reports as a missing selection.
            SelectedAssetType = AssetTypes.FirstOrDefault(x => x.AssetTypeId == getData.AssetTypeId);
            SelectedAnalysis = AnalysisTypes.FirstOrDefault(x => x.AnalysisTypeId == getSample.AnalysisTypeId);
            SelectedMatrixType = SysMatrixTypes.FirstOrDefault(x => x.MatrixTypeId == getSample.MatrixTypeId);
            SiteName = getData.SiteName;
            BuildingName = getData.BuildingName;
            AreaName = getData.AreaName;
            SpaceName = getData.SpaceName;
            AssetName = getData.AssetName;
            Address = getData.Address;
            // These assignments also run Visiblity through the property setters.
            Temperature = getSample.Temperature.ConvertToString();
            ClientReference = getSample.ClientReference;
            Customer = getSample.Customer;
            SampleDate = samplDate.ToLongDateString();
            SampleTime = samplDate.TimeOfDay;
        }

        /// <summary>
        /// On Site Selected.
        /// </summary>
        /// <param name="obj">Command Parameter.</param>
        private void OnSiteSelected(object obj)
        {
            try
            {
                // The command parameter is the tapped Grid row and its BindingContext is the Site
                // it shows; a non-Grid parameter gives a null reference that the catch logs.
                SelectedSite = (obj as Grid).BindingContext as Site;
                // The list shrinks to the single picked site, which BuildingChanged later searches
                // by name to get the site id.
                Sites = new ObservableCollection<Site> { SelectedSite };
                // Copying the name keeps SelectedSite.SiteName equal to the entry text, so
                // SiteChanged does not clear the ids if it fires with that same text.
                SiteName = SelectedSite.SiteName;
                IsSiteVisible = false;
            }
            catch (Exception ex) when (ex != null)
            {
                Logger.LogException(ADDSAMPLEPAGEVIEWMODEL, nameof(OnSiteSelected), ex.Message, ex, ex.StackTrace);
            }
        }

        /// <summary>
        /// Site Changed.
        /// </summary>
        /// <param name="obj">Sender Object.</param>
        private void SiteChanged(object obj)
        {
            try
            {
                // The stored name is trimmed but obj is compared as typed, so any difference,
                // including added spaces, is treated as a different site.
                if (SelectedSite.SiteName != obj?.ToString())
                {
                    // Chained assignment zeroes the site, building and asset ids together, because
                    // the old building and asset belong to the old site; a save then writes them
                    // with id zero.
                    SelectedSite.SiteId = SelectedBuilding.BuildingId = SelectedAsset.AssetId = 0;
                    // Clearing BuildingName and then the asset details empties every entry that
                    // depends on the site.
                    if (!string.IsNullOrEmpty(BuildingName))
                    {
                        BuildingName = string.Empty;
                    }

                    RefreshAssetDetails();
                }

                SelectedSite.SiteName = obj?.ToString().Trim();
                Visiblity();
                // Blank text skips the lookup, leaving Sites and IsAddressVisible as they were.
                if (!string.IsNullOrWhiteSpace(SelectedSite.SiteName))
                {
                    Sites = new ObservableCollection<Site>(SampleData.GetSites(SelectedSite));
                    // Matches show the list; no match marks the site as new and shows the address
                    // entry. Typing a name with no stored site gives IsSiteVisible false and
                    // IsAddressVisible true.
                    IsSiteVisible = Sites.Any();
                    IsAddressVisible = !Sites.Any();
                }
            }
            catch (Exception ex) when (ex != null)
            {
                Logger.LogException(ADDSAMPLEPAGEVIEWMODEL, nameof(SiteChanged), ex.Message, ex, ex.StackTrace);
            }
        }

        /// <summary>
        /// On Building Selected.
        /// </summary>
        /// <param name="obj">Selected Object.</param>
        private void OnBuildingSelected(object obj)
        {
            try
            {
                // Same tap handling as OnSiteSelected, for a Building row.
                SelectedBuilding = (obj as Grid).BindingContext as Building;
                Buildings = new ObservableCollection<Building> { SelectedBuilding };
                BuildingName = SelectedBuilding.BuildingName;
                IsBuildingVisible = false;
            }
            catch (Exception ex) when (ex != null)
            {
                Logger.LogException(ADDSAMPLEPAGEVIEWMODEL, nameof(OnBuildingSelected), ex.Message, ex, ex.StackTrace);
            }
        }

        /// <summary>
        /// Building Changed.
        /// </summary>
        /// <param name="obj">Sender Object.</param>
        private void BuildingChanged(object obj)
        {
            try
            {
                // A changed building name zeroes the building and asset ids and clears area, space
                // and asset names, while the site id stays.
                if (SelectedBuilding.BuildingName != obj?.ToString())
                {
                    SelectedBuilding.BuildingId = SelectedAsset.AssetId = 0;
                    RefreshAssetDetails();
                }

                SelectedBuilding.BuildingName = obj?.ToString().Trim();
                Visiblity();
                // Starts with the address shown only when there is no site list; the lookups below
                // refine it.
                IsAddressVisible = Sites == null || !Sites.Any();
                if (Sites != null && Sites.Any() && !string.IsNullOrWhiteSpace(SelectedBuilding.BuildingName))
                {
                    // Joins the ids of every listed site whose name equals the chosen site name,
                    // such as "4,9" when two sites share the name; an empty string means no stored
                    // site matched.
                    var siteId = string.Join(',', Sites.Where(x => x.SiteName.EqualTo(SelectedSite.SiteName)).Select(x => x.SiteId));
                    if (!string.IsNullOrEmpty(siteId))
                    {
                        var buildings = SampleData.GetBuildings(siteId);
                        // No buildings for those sites means the building is new, so the address
                        // is needed.
                        IsAddressVisible = buildings.Any() is false;
                        if (buildings.Any())
                        {
                            // With a known BuildingId only that building is offered; otherwise
                            // every building whose name contains the typed text, so typing "Lab"
                            // could list "Lab A" and "Main Lab".
                            Buildings = SelectedBuilding.BuildingId != 0 ? new ObservableCollection<Building>(buildings?.Where(i => i.BuildingId == SelectedBuilding.BuildingId)) : new ObservableCollection<Building>(buildings?.Where(i => i.BuildingName.StringContains(SelectedBuilding.BuildingName)));
                            IsBuildingVisible = Buildings.Any();
                            // The address stays hidden only when a listed building's name exactly
                            // equals the typed text; a partial match still counts as a new
                            // building.
                            var buildingId = string.Join(',', Buildings.Where(x => x.BuildingName.EqualTo(SelectedBuilding.BuildingName)).Select(x => x.BuildingId));
                            IsAddressVisible = string.IsNullOrEmpty(buildingId);
                        }
                    }
                    else
                    {
                        IsAddressVisible = true;
                    }
                }
            }
            catch (Exception ex) when (ex != null)
            {
                Logger.LogException(ADDSAMPLEPAGEVIEWMODEL, nameof(BuildingChanged), ex.Message, ex, ex.StackTrace);
            }
        }

        /// <summary>
        /// On Area Selected.
        /// </summary>
        /// <param name="obj">Selected Object.</param>
        private void OnAreaSelected(object obj)
        {
            try
            {
                // Same tap handling as OnSiteSelected, for an area row; an area is carried only by
                // its AreaName.
                SelectedArea = (obj as Grid).BindingContext as SysAssetArea;
                AssetAreas = new ObservableCollection<SysAssetArea> { SelectedArea };
                AreaName = SelectedArea.AreaName;
                IsAreaVisible = false;
            }
            catch (Exception ex) when (ex != null)
            {
                Logger.LogException(ADDSAMPLEPAGEVIEWMODEL, nameof(OnAreaSelected), ex.Message, ex, ex.StackTrace);
            }
        }

        /// <summary>
        /// Area Changed.
        /// </summary>
        /// <param name="obj">Sender Object.</param>
        private void AreaChanged(object obj)
        {
            // Area names are searched by the typed text alone, with no site or building filter,
            // and the list shows whenever anything matches.
            SelectedArea.AreaName = obj?.ToString().Trim();
            Visiblity();
            AssetAreas = new ObservableCollection<SysAssetArea>(SampleData.GetAssetAreas(SelectedArea.AreaName));
            IsAreaVisible = AssetAreas.Any();
        }

        /// <summary>
        /// On Asset Selected.
        /// </summary>
        /// <param name="obj">Selected Object.</param>
        private void OnAssetSelected(object obj)
        {
            try
            {
                // Same tap handling as OnSiteSelected, for an Asset row.
                SelectedAsset = (obj as Grid).BindingContext as Asset;
                Assets = new ObservableCollection<Asset> { SelectedAsset };
                AssetName = SelectedAsset.AssetName;
                IsAssetVisible = false;
            }
            catch (Exception ex) when (ex != null)
            {
                Logger.LogException(ADDSAMPLEPAGEVIEWMODEL, nameof(OnAssetSelected), ex.Message, ex, ex.StackTrace);
            }
        }

        /// <summary>
        /// Asset Changed.
        /// </summary>
        /// <param name="obj">Sender Object.</param>
        private void AssetChanged(object obj)
        {
            try
            {
                // Unlike the site and building handlers, a changed asset name only zeroes AssetId
                // and clears no other entry.
                if (SelectedAsset.AssetName != obj?.ToString())
                {
                    SelectedAsset.AssetId = 0;
                }

                SelectedAsset.AssetName = obj?.ToString().Trim();
                Visiblity();
                // The search needs a non-blank name, a building list and an asset type; missing
                // any of them shows no suggestions.
                if (!string.IsNullOrWhiteSpace(SelectedAsset.AssetName) && Buildings != null && SelectedAssetType != null)
                {
                    // These members serve as search criteria, since SelectedAsset itself is passed
                    // to GetAssets.
                    SelectedAsset.AssetTypeId = SelectedAssetType.AssetTypeId;
                    SelectedAsset.AreaName = SelectedArea?.AreaName;
                    SelectedAsset.SpaceName = SpaceName;
                    // Building ids come from listed buildings whose name equals the selected
                    // building name, joined with commas, or an empty string when none match.
                    var assets = SampleData.GetAssets(string.Join(',', Buildings.Where(x => x.BuildingName.EqualTo(SelectedBuilding.BuildingName)).Select(x => x.BuildingId)), SelectedAsset);
                    if (assets.Any())
                    {
                        // Same narrowing as BuildingChanged: a known AssetId offers just that
                        // asset, otherwise every asset whose name contains the typed text.
                        Assets = SelectedAsset.AssetId != 0 ? new ObservableCollection<Asset>(assets?.Where(i => i.AssetId == SelectedAsset.AssetId)) : new ObservableCollection<Asset>(assets?.Where(i => i.AssetName.StringContains(SelectedAsset.AssetName)));
                        IsAssetVisible = Assets.Any();
                    }
                }
            }
            catch (Exception ex) when (ex != null)
            {
                Logger.LogException(ADDSAMPLEPAGEVIEWMODEL, nameof(AssetChanged), ex.Message, ex, ex.StackTrace);
            }
        }

        /// <summary>
        /// Area Focused.
        /// </summary>
        /// <param name="obj">Sender Object.</param>
        private void AreaFocused(object obj)
        {
            // On focus the list is rebuilt from the current area text and shown even when empty,
            // unlike AreaChanged.
            AssetAreas = new ObservableCollection<SysAssetArea>(SampleData.GetAssetAreas(SelectedArea.AreaName));

            IsAreaVisible = true;
        }

        /// <summary>
        /// Temperatures Changed.
        /// </summary>
        /// <param name="obj">Sender Object.</param>
        private void TemperatureChanged(object obj)
        {
            // Keeps entry to at most six digits before the point and two after by dropping the
            // last typed character; the assignment goes through the Temperature setter.
            var text = obj?.ToString();
            // charLength is the length before the first '.', or of the whole text when there is
            // none; for "1234567" it is 7, so the text becomes "123456".
            var charLength = !text.IsNullOrEmpty() && text.IndexOf(".") != -1 ? text.Substring(0, text.IndexOf(".")).Length : text.Length;
            // The pattern matches exactly three decimals: "12.345" becomes "12.34", while "12.34"
            // and "123456.7" are left alone.
            if (charLength > 6 || Regex.IsMatch(text, "^[0-9]*\\.[0-9]{3}$"))
            {
                Temperature = text.Substring(0, text.Length - 1);
            }
        }

        /// <summary>
        /// On Cancel Clicked.
        /// </summary>
        /// <param name="obj">Sender Object.</param>
        private static void OnCancelClicked(object obj)
        {
            try
            {
                // Leaves the page through the shared pop action and shows a short notice that
                // nothing was saved; no form data is written.
                Views.MainMasterDetailPage.PopPageAction?.Invoke();
                DependencyService.Get<Eldavel.Mobile.Shared.Forms.Interfaces.INotification>().Alert(Eldavel.Mobile.Constants.ALERT_NOTHINGSAVED, Eldavel.Mobile.Shared.Forms.Interfaces.TSpan.TShort);
            }
            catch (Exception ex) when (ex != null)
            {
                Logger.LogException(ADDSAMPLEPAGEVIEWMODEL, nameof(OnCancelClicked), ex.Message, ex, ex.StackTrace);
            }
        }

        /// <summary>
        /// Save Clicked.
        /// </summary>
        /// <param name="obj">Sender Object.</param>
        private void OnSaveClicked(object obj)
        {
            try
            {
                // Only a successful save reloads the samples list, closes this page and shows the
                // long record-saved notice; on failure the page stays open with ErrorMsg shown.
                if (Savefunction())
                {
                    SamplesPageViewModel.LoadDataAction?.Invoke();
                    Views.MainMasterDetailPage.PopPageAction?.Invoke();
                    DependencyService.Get<Eldavel.Mobile.Shared.Forms.Interfaces.INotification>().Alert(Eldavel.Mobile.Constants.MSG_RECORDSAVED, Eldavel.Mobile.Shared.Forms.Interfaces.TSpan.TLong);
                }
            }
            catch (Exception ex) when (ex != null)
            {
                Logger.LogException(ADDSAMPLEPAGEVIEWMODEL, nameof(OnSaveClicked), ex.Message, ex, ex.StackTrace);
            }
        }

        /// <summary>
        /// Save function.
        /// </summary>
        /// <returns>boolean value.</returns>
        private bool Savefunction()
        {
            // Clearing the flag first lets Validation run its checks instead of returning early.
            _isSave = false;
            if (Validation())
            {
                // Ids are zero for any site, building or asset that was typed rather than picked;
                // names and address go along, and InsertOrUpdateData returns the asset whose id
                // the sample then uses.
                var assetsCall = new MapRecord()
                {
                    SiteId = SelectedSite.SiteId,
                    BuildingId = SelectedBuilding.BuildingId,
                    AssetId = SelectedAsset.AssetId,
                    AssetTypeId = SelectedAssetType.AssetTypeId,
                    SiteName = SelectedSite.SiteName,
                    BuildingName = SelectedBuilding.BuildingName,
                    Address = Address?.StringReplace(System.Environment.NewLine, " "),
                    AssetName = SelectedAsset.AssetName,
                    AreaName = SelectedArea.AreaName,
                    SpaceName = SpaceName,
                };
                var asset = SampleData.InsertOrUpdateData(assetsCall, _assetId);
                // Rebuilds the sample moment from the long-date string plus the time of day: a
                // date parsed to midnight plus 14:30 gives 14:30 that day.
                var dateTimeSample = SampleDate.ConvertDateTime().Add(SampleTime);
                // Client org goes to PrimaryOrgId and lab org to SecondaryOrgId; an edited sample
                // keeps its code, a new one gets GenerateCocNo.
                var sample = new Sample()
                {
                    AssetId = asset.AssetId,
                    AnalysisTypeId = SelectedAnalysis.AnalysisTypeId,
                    DateOfSample = dateTimeSample.ToDateTimeString(Constants.FORMAT_DATETIMESYNC),
                    MatrixTypeId = SelectedMatrixType.MatrixTypeId,
                    PrimaryOrgId = LimsUtil.SelectedClientOrg,
                    SecondaryOrgId = LimsUtil.SelectedLabOrg,
                    CocNo = _cocNo ?? GenerateCocNo(),
                    Temperature = Temperature.ConvertDecimal(),
                    ClientReference = ClientReference,
                    Customer = Customer,
                };

                // Passes _sampleId, which is zero when adding and the edited sample's id
                // otherwise.
                SampleData.InsertOrUpdateSample(sample, _sampleId);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Generate Coc No.
        /// </summary>
        /// <returns>string.</returns>
        private string GenerateCocNo()
        {
            // Builds an eight-character code of three distinct letters followed by five distinct
            // digits, for example "KQB" then "70391".
            var firstString = ALPHABETS;
            var secondString = NUMBERS;

            // Doubling a pool lists every character twice, so each one's chance of being drawn is
            // unchanged and characters still cannot repeat.
            firstString += ALPHABETS;
            secondString += NUMBERS;

            return GenerateUniqueNo(firstString, 3) + GenerateUniqueNo(secondString, 5);
        }

        /// <summary>
        /// Generate Unique no.
        /// </summary>
        /// <param name="alphaNumerics">String literal.</param>
        /// <param name="count">Count.</param>
        /// <returns>Unique No.</returns>
        private string GenerateUniqueNo(string alphaNumerics, int count)
        {
            string result = string.Empty;
            int iterationcount = 0;
            // Draws until count distinct characters are collected; a repeat does not advance the
            // count, so count must not exceed the number of distinct characters in the pool or the
            // loop never ends.
            while (iterationcount < count)
            {
                Random random = new Random();
                int randomIndex = random.Next(0, alphaNumerics.Length);
                var thisChar = alphaNumerics[randomIndex].ToString();
                // Rejects a character already in result, which keeps every character in the output
                // unique.
                if (result.IndexOf(thisChar) != -1)
                {
                    continue;
                }

                result += thisChar;
                iterationcount++;
            }

            return result;
        }

        /// <summary>
        /// Validation Checkpoint.
        /// </summary>
        /// <returns>boolean value.</returns>
        private bool Validation()
        {
            Visiblity();
            // Returns false without touching ErrorMsg while _isSave is still true.
            if (_isSave)
            {
                return false;
            }

            // Every check below runs even after one fails, so ErrorMsg lists all problems at once,
            // one per line.
            var validation = true;
            StringBuilder errorMessage = new StringBuilder();

            if (string.IsNullOrWhiteSpace(ClientReference))
            {
                validation = false;
                errorMessage.AppendLine(Constants.VALIDATION_CLIENTREFERENCE);
            }

            if (string.IsNullOrWhiteSpace(Customer))
            {
                validation = false;
                errorMessage.AppendLine(Constants.VALIDATION_CUSTOMER);
            }

            if (string.IsNullOrWhiteSpace(SiteName))
            {
                validation = false;
                errorMessage.AppendLine(Constants.VALIDATION_SITE);
            }

            if (string.IsNullOrWhiteSpace(BuildingName))
            {
                validation = false;
                errorMessage.AppendLine(Constants.VALIDATION_BUILDING);
            }

            if (string.IsNullOrWhiteSpace(AreaName))
            {
                validation = false;
                errorMessage.AppendLine(Constants.VALIDATION_ASSETAREA);
            }

            if (string.IsNullOrWhiteSpace(SpaceName))
            {
                validation = false;
                errorMessage.AppendLine(Constants.VALIDATION_ASSETSPACE);
            }

            if (string.IsNullOrWhiteSpace(AssetName))
            {
                validation = false;
                errorMessage.AppendLine(Constants.VALIDATION_ASSET);
            }

            if (SelectedAssetType == null)
            {
                validation = false;
                errorMessage.AppendLine(Constants.VALIDATION_SELECTASSETTYPE);
            }

            if (SelectedAnalysis == null)
            {
                validation = false;
                errorMessage.AppendLine(Constants.VALIDATION_SELECTANALYSISTYPE);
            }

            if (SelectedMatrixType == null)
            {
                validation = false;
                errorMessage.AppendLine(Constants.VALIDATION_SELECTMATRIXTYPE);
            }

            // ConvertDecimal must give a value above zero, so "0" and "-3" are rejected along with
            // empty text.
            if (Temperature.IsNullOrEmpty() || Temperature.ConvertDecimal() <= 0)
            {
                validation = false;
                errorMessage.AppendLine(Constants.VALIDATION_TEMPERATURE);
            }

            // Same date-plus-time value that Savefunction stores; it may lie at most
            // Constants.ONEMINUTE seconds past now.
            var dateTimeSample = SampleDate.ConvertDateTime().Add(SampleTime);
            if (dateTimeSample > DateTime.Now.AddSeconds(Constants.ONEMINUTE))
            {
                validation = false;
                errorMessage.AppendLine(Constants.ERR_FUTUREDATE);
            }

            // The location checks need both names; SampleData.SelectedBuilding looks up the stored
            // building for this site within the client org.
            if (SelectedBuilding.BuildingName != null && SelectedSite.SiteName != null)
            {
                var primaryOrgId = LimsUtil.SelectedClientOrg;
                var selectedBuilding = SampleData.SelectedBuilding(SelectedSite, SelectedBuilding, primaryOrgId);
                // A building with no stored match needs an address so the new location can be
                // recorded.
                if (selectedBuilding == null && string.IsNullOrWhiteSpace(Address))
                {
                    validation = false;
                    errorMessage.AppendLine(Constants.VALIDATION_ADDRESS);
                }

                // The duplicate check runs only for a known building with all three pickers chosen
                // and an asset name.
                if (selectedBuilding != null && SelectedAssetType != null && SelectedMatrixType != null && SelectedAnalysis != null && SelectedAsset.AssetName != null)
                {
                    // Fills SelectedAsset with the type, found building, area and space before
                    // asking for stored asset ids, which are then joined with commas.
                    SelectedAsset.AssetTypeId = SelectedAssetType.AssetTypeId;
                    SelectedAsset.BuildingId = selectedBuilding.BuildingId;
                    SelectedAsset.AreaName = SelectedArea?.AreaName;
                    SelectedAsset.SpaceName = SpaceName;
                    var assetIds = SampleData.SelectedAssetIds(SelectedAsset, primaryOrgId)?.Select(x => x.PropInt);

                    // Looks for a stored sample with the same analysis, matrix, moment and one of
                    // those assets; zero means none was found.
                    var existingSampleId = SampleData.CheckExistingSampleData(SelectedAnalysis.AnalysisTypeId, SelectedMatrixType.MatrixTypeId, dateTimeSample.ToDateTimeString(Constants.FORMAT_DATETIMESYNC), string.Join(',', assetIds));
                    if (existingSampleId != 0)
                    {
                        // A clash is an error for a new sample or when it is a different sample;
                        // finding the sample being edited itself is allowed.
                        if (_sampleId != existingSampleId || _sampleId == 0)
                        {
                            errorMessage.AppendLine(Constants.ERR_SAMPLEEXIST);
                            validation = false;
                        }
                    }
                }
            }

            // Overwritten on every run, so a passing check clears old messages and hides the error
            // area.
            ErrorMsg = errorMessage.ToString();
            IsErrorMsg = !string.IsNullOrEmpty(ErrorMsg);
            return validation;
        }

        /// <summary>
        /// On Control Focused.
        /// </summary>
        /// <param name="obj">Selected Object.</param>
        private void OnControlFocused(object obj)
        {
            try
            {
                // Focusing any bound control closes every open suggestion list.
                Visiblity();
            }
            catch (Exception ex) when (ex != null)
            {
                Logger.LogException(ADDSAMPLEPAGEVIEWMODEL, nameof(OnControlFocused), ex.Message, ex, ex.StackTrace);
            }
        }

        /// <summary>
        /// Visiblity.
        /// </summary>
        private void Visiblity()
        {
            // Hides the area, asset, site and building lists but leaves IsAddressVisible as it is.
            IsAreaVisible = false;
            IsAssetVisible = false;
            IsSiteVisible = false;
            IsBuildingVisible = false;
        }

        /// <summary>
        /// Refresh Details.
        /// </summary>
        private void RefreshAssetDetails()
        {
            // Each field is cleared only if it has text, so a null field stays null instead of
            // becoming empty.
            if (!string.IsNullOrEmpty(AreaName))
            {
                AreaName = string.Empty;
            }

            if (!string.IsNullOrEmpty(SpaceName))
            {
                SpaceName = string.Empty;
            }

            if (!string.IsNullOrEmpty(AssetName))
            {
                AssetName = string.Empty;
            }
        }

        #endregion Private Methods
    }
}
