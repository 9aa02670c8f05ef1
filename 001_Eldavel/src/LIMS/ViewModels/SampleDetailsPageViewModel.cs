using Eldavel.Mobile;
using Eldavel.Mobile.Shared.Data.LIMS;
using Eldavel.Mobile.Shared.Forms.Interfaces;
using Eldavel.Mobile.Shared.Forms.ViewModels;
using Eldavel.Mobile.Shared.Logging;
using Eldavel.Mobile.Shared.Models.LIMS;
using LIMS.Views;
using LIMS.Views.Popups;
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
    /// Sample Details Page View Model: completes one sample of a job (asset, date and time,
    /// temperature and analysis type) and marks it collected.
    /// </summary>
    public class SampleDetailsPageViewModel : BaseViewModel
    {
        #region Private Fields

        private const string SAMPLEDETAILSPAGEVIEWMODEL = nameof(SampleDetailsPageViewModel);
        private string _title;
        private string _cocNo;
        private string _assetTypeName;
        private string _areaName;
        private string _spaceName;
        private string _assetName;
        private string _temperature;
        private string _analysisTypeName;
        private string _errorMsg;
        private DateTime _sampleDate;
        private TimeSpan _sampleTime;
        private bool _isSaved;
        private bool _isAreaVisible;
        private bool _isAssetVisible;
        private bool _isErrorMsg;
        private int _jobId;
        private int _matrixTypeId;
        private int _sampleId;
        private int _assetTypeId;
        private int _analysisTypeId;
        private int _isCollected;
        private int _buildingId;
        private int _siteId;
        private ObservableCollection<SysAssetArea> _assetAreas;
        private ObservableCollection<Asset> _assets;
        #endregion Private Fields

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="SampleDetailsPageViewModel"/> class.
        /// </summary>
        public SampleDetailsPageViewModel()
        {
            try
            {
                // The three static actions are shared by every instance. Clearing them first means
                // only this newest instance answers the opener and the two popups.
                if (LoadDataAction != null)
                {
                    LoadDataAction = null;
                }

                if (LoadDataAnalysisType != null)
                {
                    LoadDataAnalysisType = null;
                }

                if (LoadDataAsset != null)
                {
                    LoadDataAsset = null;
                }

                LoadDataAction += EditData;
                LoadDataAnalysisType += OnAnalysisTypeSelected;
                LoadDataAsset += OnAssetTypeSelected;

                ControlFocusedCommand = new Command(OnControlFocused);
                BackCommand = new Command(OnBackClicked);
                AddAssetTypeCommand = new Command(OnAddAssetType);
                AddAnalysisTypeCommand = new Command(OnAddAnalysisType);
                AreaChangedCommand = new Command(AreaChanged);
                AreaFocusedCommand = new Command(AreaFocused);
                AssetChangedCommand = new Command(AssetChanged);
                TemperatureChangedCommand = new Command(TemperatureChanged);
                SelectedAreaCommand = new Command(OnAreaSelected);
                SelectedAssetCommand = new Command(OnAssetSelected);
                SaveCommand = new Command(OnSaveClicked);
                CancelCommand = new Command(OnCancelClicked);

                // Empty placeholders let the change handlers write into them without null checks
                // until EditData fills them from the sample.
                SelectedArea = new SysAssetArea();
                SelectedAsset = new Asset();
                IsSaved = true;
            }
            catch (Exception ex) when (ex != null)
            {
                Logger.LogException(SAMPLEDETAILSPAGEVIEWMODEL, SAMPLEDETAILSPAGEVIEWMODEL, ex.Message, ex, ex.StackTrace);
            }
        }

        #endregion Constructor

        #region Public Properties

        /// <summary>
        /// Gets or sets Title. It is exactly the matrix name received, because the page's back
        /// button reads it back and hands it to the Select Samples page.
        /// </summary>
        public string Title
        {
            get { return _title; }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    OnPropertyChanged(nameof(this.Title));
                }
            }
        }

        /// <summary>
        /// Gets or sets the chain-of-custody number of the sample.
        /// </summary>
        public string CocNo
        {
            get { return _cocNo; }
            set
            {
                if (_cocNo != value)
                {
                    _cocNo = value;
                    OnPropertyChanged(nameof(this.CocNo));
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of the asset type chosen in the asset type popup.
        /// </summary>
        public string AssetTypeName
        {
            get { return _assetTypeName; }
            set
            {
                if (_assetTypeName != value)
                {
                    _assetTypeName = value;
                    OnPropertyChanged(nameof(this.AssetTypeName));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the fields can be edited. It is false once the
        /// job has been submitted.
        /// </summary>
        public bool IsSaved
        {
            get { return _isSaved; }
            set
            {
                if (_isSaved != value)
                {
                    _isSaved = value;
                    OnPropertyChanged(nameof(this.IsSaved));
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
        /// Gets or sets the area suggestions.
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
        /// Gets or sets the asset suggestions.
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
        /// Gets or sets sample date.
        /// </summary>
        public DateTime SampleDate
        {
            get { return _sampleDate; }

            set
            {
                // Closes the suggestion lists when the date changes.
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
                // Closes the suggestion lists when the time changes.
                Visiblity();
                if (_sampleTime != value)
                {
                    _sampleTime = value;
                    OnPropertyChanged(nameof(this.SampleTime));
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
                // Closes the suggestion lists whenever the temperature text changes.
                Visiblity();
                if (_temperature != value)
                {
                    _temperature = value;
                    OnPropertyChanged(nameof(this.Temperature));
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of the analysis type chosen in the analysis type popup.
        /// </summary>
        public string AnalysisTypeName
        {
            get { return _analysisTypeName; }
            set
            {
                if (_analysisTypeName != value)
                {
                    _analysisTypeName = value;
                    OnPropertyChanged(nameof(this.AnalysisTypeName));
                }
            }
        }

        /// <summary>
        /// Gets or sets the job of the sample. The page's back button reads it back.
        /// </summary>
        public int JobId
        {
            get { return _jobId; }
            set
            {
                if (_jobId != value)
                {
                    _jobId = value;
                    OnPropertyChanged(nameof(this.JobId));
                }
            }
        }

        /// <summary>
        /// Gets or sets the matrix type of the sample. The page's back button reads it back.
        /// </summary>
        public int MatrixTypeId
        {
            get { return _matrixTypeId; }
            set
            {
                if (_matrixTypeId != value)
                {
                    _matrixTypeId = value;
                    OnPropertyChanged(nameof(this.MatrixTypeId));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether error is valid.
        /// </summary>
        public bool IsErrorMsg
        {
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
        ///  Gets or sets selected area.
        /// </summary>
        public SysAssetArea SelectedArea { get; set; }

        /// <summary>
        ///  Gets or sets selected asset. A nonzero AssetId means the asset was picked from the
        ///  suggestions.
        /// </summary>
        public Asset SelectedAsset { get; set; }

        /// <summary>
        /// Loads a sample: sample id and matrix name.
        /// </summary>
        public static Action<int, string> LoadDataAction { get; set; }

        /// <summary>
        /// Receives the analysis type picked in the analysis type popup.
        /// </summary>
        public static Action<int> LoadDataAnalysisType { get; set; }

        /// <summary>
        /// Receives the asset type picked in the asset type popup.
        /// </summary>
        public static Action<int> LoadDataAsset { get; set; }

        #endregion Public Properties

        #region ICommand

        /// <summary>
        /// Gets or sets ControlFocused Command.
        /// </summary>
        public ICommand ControlFocusedCommand { get; set; }

        /// <summary>
        /// Gets or sets Back Command.
        /// </summary>
        public ICommand BackCommand { get; set; }

        /// <summary>
        /// Gets or sets AddAssetType Command.
        /// </summary>
        public ICommand AddAssetTypeCommand { get; set; }

        /// <summary>
        /// Gets or sets AddAnalysisType Command.
        /// </summary>
        public ICommand AddAnalysisTypeCommand { get; set; }

        /// <summary>
        /// Gets or sets AreaChangedCommand Command.
        /// </summary>
        public ICommand AreaChangedCommand { get; set; }

        /// <summary>
        /// Gets or sets AreaFocusedCommand Command.
        /// </summary>
        public ICommand AreaFocusedCommand { get; set; }

        /// <summary>
        /// Gets or sets AssetChangedCommand Command.
        /// </summary>
        public ICommand AssetChangedCommand { get; set; }

        /// <summary>
        /// Gets or sets TemperatureChangedCommand Command.
        /// </summary>
        public ICommand TemperatureChangedCommand { get; set; }

        /// <summary>
        /// Gets or sets Selected Area Command.
        /// </summary>
        public ICommand SelectedAreaCommand { get; set; }

        /// <summary>
        /// Gets or sets Selected Asset Command.
        /// </summary>
        public ICommand SelectedAssetCommand { get; set; }

        /// <summary>
        /// Gets or sets Save Command.
        /// </summary>
        public ICommand SaveCommand { get; set; }

        /// <summary>
        /// Gets or sets Cancel Command.
        /// </summary>
        public ICommand CancelCommand { get; set; }

        #endregion ICommand

        #region Private Methods

        /// <summary>
        /// Edit Data.
        /// </summary>
        /// <param name="sampleId">Sample Id.</param>
        /// <param name="matrixName">Matrix name, shown as the title.</param>
        private void EditData(int sampleId, string matrixName)
        {
            try
            {
                Title = matrixName;
                var sample = SampleData.GetSamplesById(sampleId);
                _sampleId = sampleId;
                _isCollected = sample.IsCollected;
                _analysisTypeId = sample.AnalysisTypeId;
                JobId = sample.JobId;
                MatrixTypeId = sample.MatrixTypeId;
                CocNo = sample.CocNo;
                // A submitted job (IsSaved 1) leaves the page read-only.
                IsSaved = SampleData.GetIsSavedJob(JobId) != 1;

                var building = SampleData.GetBuildingAndSiteIds(JobId)?.FirstOrDefault();
                _buildingId = building?.BuildingId ?? 0;
                _siteId = building?.SiteId ?? 0;

                // The selections are set before the texts, so the change handlers the texts
                // trigger see the same names and keep the saved asset's id.
                if (sample.AssetId != 0)
                {
                    var getData = SampleData.GetData(sample.AssetId, LimsUtil.SelectedClientOrg);
                    if (getData != null)
                    {
                        _assetTypeId = getData.AssetTypeId;
                        SelectedArea = new SysAssetArea() { AreaName = getData.AreaName };
                        SelectedAsset = new Asset() { AssetId = getData.AssetId, AssetName = getData.AssetName, BuildingId = getData.BuildingId, AssetTypeId = getData.AssetTypeId, AreaName = getData.AreaName, SpaceName = getData.SpaceName };
                        AssetTypeName = SampleData.AssetTypes.FirstOrDefault(x => x.AssetTypeId == getData.AssetTypeId)?.AssetTypeName;
                        AreaName = getData.AreaName;
                        SpaceName = getData.SpaceName;
                        AssetName = getData.AssetName;
                    }
                }

                AnalysisTypeName = SampleData.GetAnalysisTypeById(sampleId);
                // An uncollected sample has no temperature yet, so the field starts empty.
                Temperature = sample.Temperature != 0 ? sample.Temperature.ConvertToString() : string.Empty;

                // A sample not yet taken defaults to the current date and time.
                var sampleDate = string.IsNullOrEmpty(sample.DateOfSample) ? DateTime.Now : sample.DateOfSample.ConvertDateTime();
                SampleDate = sampleDate.Date;
                SampleTime = sampleDate.TimeOfDay;

                // Filling the texts above opened the suggestion lists; they start closed.
                Visiblity();
            }
            catch (Exception ex) when (ex != null)
            {
                Logger.LogException(SAMPLEDETAILSPAGEVIEWMODEL, nameof(EditData), ex.Message, ex, ex.StackTrace);
            }
        }

        /// <summary>
        /// Asset type picked in the asset type popup.
        /// </summary>
        /// <param name="assetTypeId">Asset type id.</param>
        private void OnAssetTypeSelected(int assetTypeId)
        {
            try
            {
                // An asset picked for another type no longer matches, so it is matched again by
                // name on save.
                if (_assetTypeId != assetTypeId)
                {
                    SelectedAsset.AssetId = 0;
                }

                _assetTypeId = assetTypeId;
                AssetTypeName = SampleData.AssetTypes.FirstOrDefault(x => x.AssetTypeId == assetTypeId)?.AssetTypeName;
                Visiblity();
            }
            catch (Exception ex) when (ex != null)
            {
                Logger.LogException(SAMPLEDETAILSPAGEVIEWMODEL, nameof(OnAssetTypeSelected), ex.Message, ex, ex.StackTrace);
            }
        }

        /// <summary>
        /// Analysis type picked in the analysis type popup. It is stored on the sample at once.
        /// </summary>
        /// <param name="analysisTypeId">Analysis type id.</param>
        private void OnAnalysisTypeSelected(int analysisTypeId)
        {
            try
            {
                if (_analysisTypeId == analysisTypeId)
                {
                    DependencyService.Get<INotification>().Alert(Constants.ERR_ANALYSISTYPEDUPLICATE, TSpan.TShort);
                    return;
                }

                _analysisTypeId = analysisTypeId;
                // The collected flag is kept as it is; only Save marks the sample collected.
                SampleData.UpdateSampleAnalysisTypeById(analysisTypeId, _sampleId, _isCollected);
                AnalysisTypeName = SampleData.GetAnalysisTypeById(_sampleId);
                DependencyService.Get<INotification>().Alert(Constants.MSG_ANALYSISTYPESAVE, TSpan.TShort);
            }
            catch (Exception ex) when (ex != null)
            {
                Logger.LogException(SAMPLEDETAILSPAGEVIEWMODEL, nameof(OnAnalysisTypeSelected), ex.Message, ex, ex.StackTrace);
            }
        }

        /// <summary>
        /// Opens the asset type popup.
        /// </summary>
        /// <param name="obj">Sender Object.</param>
        private void OnAddAssetType(object obj)
        {
            try
            {
                Visiblity();
                // The popup is pushed before its action is called, because that popup's view
                // model sets the action when it is built.
                PopupNavigation.Instance.PushAsync(new AssetTypePopup());
                AssetTypePopupViewModel.LoadDataAction?.Invoke(JobId);
            }
            catch (Exception ex) when (ex != null)
            {
                Logger.LogException(SAMPLEDETAILSPAGEVIEWMODEL, nameof(OnAddAssetType), ex.Message, ex, ex.StackTrace);
            }
        }

        /// <summary>
        /// Opens the analysis type popup.
        /// </summary>
        /// <param name="obj">Sender Object.</param>
        private void OnAddAnalysisType(object obj)
        {
            try
            {
                Visiblity();
                PopupNavigation.Instance.PushAsync(new AnalysisTypePopup());
                AnalysisTypePopupViewModel.LoadDataAction?.Invoke(_sampleId, Title);
            }
            catch (Exception ex) when (ex != null)
            {
                Logger.LogException(SAMPLEDETAILSPAGEVIEWMODEL, nameof(OnAddAnalysisType), ex.Message, ex, ex.StackTrace);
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
                SelectedArea = (obj as Grid).BindingContext as SysAssetArea;
                // The list is narrowed to the chosen area.
                AssetAreas = new ObservableCollection<SysAssetArea> { SelectedArea };
                AreaName = SelectedArea.AreaName;
                IsAreaVisible = false;
            }
            catch (Exception ex) when (ex != null)
            {
                Logger.LogException(SAMPLEDETAILSPAGEVIEWMODEL, nameof(OnAreaSelected), ex.Message, ex, ex.StackTrace);
            }
        }

        /// <summary>
        /// Area Changed.
        /// </summary>
        /// <param name="obj">Sender Object.</param>
        private void AreaChanged(object obj)
        {
            try
            {
                SelectedArea.AreaName = obj?.ToString().Trim();
                Visiblity();
                // Areas are suggested from the typed text alone.
                AssetAreas = new ObservableCollection<SysAssetArea>(SampleData.GetAssetAreas(SelectedArea.AreaName));
                IsAreaVisible = AssetAreas.Any();
            }
            catch (Exception ex) when (ex != null)
            {
                Logger.LogException(SAMPLEDETAILSPAGEVIEWMODEL, nameof(AreaChanged), ex.Message, ex, ex.StackTrace);
            }
        }

        /// <summary>
        /// Area Focused.
        /// </summary>
        /// <param name="obj">Sender Object.</param>
        private void AreaFocused(object obj)
        {
            try
            {
                // Focusing the area field reloads suggestions for the current area text.
                AssetAreas = new ObservableCollection<SysAssetArea>(SampleData.GetAssetAreas(SelectedArea.AreaName));

                // The list is opened even when there are no suggestions.
                IsAreaVisible = true;
            }
            catch (Exception ex) when (ex != null)
            {
                Logger.LogException(SAMPLEDETAILSPAGEVIEWMODEL, nameof(AreaFocused), ex.Message, ex, ex.StackTrace);
            }
        }

        /// <summary>
        /// On Asset Selected.
        /// </summary>
        /// <param name="obj">Selected Object.</param>
        private void OnAssetSelected(object obj)
        {
            try
            {
                SelectedAsset = (obj as Grid).BindingContext as Asset;
                // The list is narrowed to the chosen asset.
                Assets = new ObservableCollection<Asset> { SelectedAsset };
                AssetName = SelectedAsset.AssetName;
                IsAssetVisible = false;
            }
            catch (Exception ex) when (ex != null)
            {
                Logger.LogException(SAMPLEDETAILSPAGEVIEWMODEL, nameof(OnAssetSelected), ex.Message, ex, ex.StackTrace);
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
                // A changed name means the asset must be matched again, so its id is dropped.
                if (SelectedAsset.AssetName != obj?.ToString())
                {
                    SelectedAsset.AssetId = 0;
                }

                SelectedAsset.AssetName = obj?.ToString().Trim();
                Visiblity();
                // Suggestions need an asset type; they come from the job's building and match its
                // type, area and space.
                if (!string.IsNullOrWhiteSpace(SelectedAsset.AssetName) && _assetTypeId != 0)
                {
                    SelectedAsset.AssetTypeId = _assetTypeId;
                    SelectedAsset.AreaName = SelectedArea?.AreaName;
                    SelectedAsset.SpaceName = SpaceName;
                    var assets = SampleData.GetAssets(_buildingId.ToString(), SelectedAsset);
                    if (assets.Any())
                    {
                        // Show the matched asset alone by id, otherwise the assets whose name
                        // contains the typed text.
                        Assets = SelectedAsset.AssetId != 0 ? new ObservableCollection<Asset>(assets.Where(i => i.AssetId == SelectedAsset.AssetId)) : new ObservableCollection<Asset>(assets.Where(i => i.AssetName.StringContains(SelectedAsset.AssetName)));
                        IsAssetVisible = Assets.Any();
                    }
                }
            }
            catch (Exception ex) when (ex != null)
            {
                Logger.LogException(SAMPLEDETAILSPAGEVIEWMODEL, nameof(AssetChanged), ex.Message, ex, ex.StackTrace);
            }
        }

        /// <summary>
        /// Temperatures Changed.
        /// </summary>
        /// <param name="obj">Sender Object.</param>
        private void TemperatureChanged(object obj)
        {
            try
            {
                var text = obj?.ToString();
                if (text.IsNullOrEmpty())
                {
                    return;
                }

                // Only the digits before the decimal point are counted, e.g. "1234.5" gives 4.
                var charLength = text.IndexOf(".") != -1 ? text.Substring(0, text.IndexOf(".")).Length : text.Length;
                // More than 6 integer digits, or exactly 3 decimals, drops the last character, so
                // input is capped at 6 integer digits and 2 decimals.
                if (charLength > 6 || Regex.IsMatch(text, "^[0-9]*\\.[0-9]{3}$"))
                {
                    Temperature = text.Substring(0, text.Length - 1);
                }
            }
            catch (Exception ex) when (ex != null)
            {
                Logger.LogException(SAMPLEDETAILSPAGEVIEWMODEL, nameof(TemperatureChanged), ex.Message, ex, ex.StackTrace);
            }
        }

        /// <summary>
        /// On Back Clicked.
        /// </summary>
        /// <param name="obj">Sender Object.</param>
        private void OnBackClicked(object obj)
        {
            try
            {
                // The page is popped first, then Select Samples is reloaded for the same matrix
                // and job.
                MainMasterDetailPage.PopPageAction?.Invoke();
                SelectSamplesPageViewModel.LoadDataAction?.Invoke(MatrixTypeId, Title, JobId);
            }
            catch (Exception ex) when (ex != null)
            {
                Logger.LogException(SAMPLEDETAILSPAGEVIEWMODEL, nameof(OnBackClicked), ex.Message, ex, ex.StackTrace);
            }
        }

        /// <summary>
        /// On Cancel Clicked.
        /// </summary>
        /// <param name="obj">Sender Object.</param>
        private void OnCancelClicked(object obj)
        {
            try
            {
                MainMasterDetailPage.PopPageAction?.Invoke();
                SelectSamplesPageViewModel.LoadDataAction?.Invoke(MatrixTypeId, Title, JobId);
                DependencyService.Get<INotification>().Alert(Constants.ALERT_NOTHINGSAVED, TSpan.TShort);
            }
            catch (Exception ex) when (ex != null)
            {
                Logger.LogException(SAMPLEDETAILSPAGEVIEWMODEL, nameof(OnCancelClicked), ex.Message, ex, ex.StackTrace);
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
                if (Savefunction())
                {
                    MainMasterDetailPage.PopPageAction?.Invoke();
                    // Select Samples is reloaded so its collected count includes this sample.
                    SelectSamplesPageViewModel.LoadDataAction?.Invoke(MatrixTypeId, Title, JobId);
                    DependencyService.Get<INotification>().Alert(Constants.MSG_RECORDSAVED, TSpan.TShort);
                }
            }
            catch (Exception ex) when (ex != null)
            {
                Logger.LogException(SAMPLEDETAILSPAGEVIEWMODEL, nameof(OnSaveClicked), ex.Message, ex, ex.StackTrace);
            }
        }

        /// <summary>
        /// Save function.
        /// </summary>
        /// <returns>boolean value.</returns>
        private bool Savefunction()
        {
            if (!Validation())
            {
                return false;
            }

            // The asset is matched by building, type, name, area and space, or created; the
            // sample is linked to it and marked collected.
            SampleData.InsertOrUpdateAsset(new MapRecord()
            {
                SiteId = _siteId,
                BuildingId = _buildingId,
                AssetId = SelectedAsset.AssetId,
                AssetName = AssetName.Trim(),
                AssetTypeId = _assetTypeId,
                AreaName = AreaName.Trim(),
                SpaceName = SpaceName.Trim(),
            }, _sampleId, 1);
            // The analysis type is already stored: EditData reads it and OnAnalysisTypeSelected
            // writes a new one at once.
            SampleData.UpdateSamplesDateAndTimeById(_sampleId, SampleDate.Date.Add(SampleTime).ToDateTimeString(Constants.FORMAT_DATETIMESYNC), Temperature.ConvertDecimal(), 1);
            return true;
        }

        /// <summary>
        /// Validation Checkpoint.
        /// </summary>
        /// <returns>boolean value.</returns>
        private bool Validation()
        {
            // Any open suggestion list is closed before the errors are shown.
            Visiblity();

            // Every check runs and adds its message, so the user sees all problems at once.
            var validation = true;
            StringBuilder errorMessage = new StringBuilder();

            if (_assetTypeId == 0)
            {
                validation = false;
                errorMessage.AppendLine(Constants.VALIDATION_SELECTASSETTYPE);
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

            // The temperature must parse to a value above zero.
            if (Temperature.IsNullOrEmpty() || Temperature.ConvertDecimal() <= 0)
            {
                validation = false;
                errorMessage.AppendLine(Constants.VALIDATION_TEMPERATURE);
            }

            if (_analysisTypeId == 0)
            {
                validation = false;
                errorMessage.AppendLine(Constants.VALIDATION_SELECTANALYSISTYPE);
            }

            var dateTimeSample = SampleDate.Date.Add(SampleTime);
            // Up to Constants.ONEMINUTE seconds ahead of the device clock is allowed, so a time
            // picked at the current minute still passes.
            if (dateTimeSample > DateTime.Now.AddSeconds(Constants.ONEMINUTE))
            {
                validation = false;
                errorMessage.AppendLine(Constants.ERR_FUTUREDATE);
            }

            if (validation)
            {
                // An asset picked from the suggestions must still have the chosen type, area and
                // space. Otherwise the user is told once and the match is dropped, so the next
                // Save matches or creates the asset by name.
                if (SelectedAsset.AssetId != 0)
                {
                    var pickedAsset = SampleData.GetAssetsById(_buildingId.ToString(), _assetTypeId).FirstOrDefault(x => x.AssetId == SelectedAsset.AssetId);
                    if (pickedAsset == null || !AreaName.Trim().EqualTo(pickedAsset.AreaName ?? string.Empty) || !SpaceName.Trim().EqualTo(pickedAsset.SpaceName ?? string.Empty))
                    {
                        SelectedAsset.AssetId = 0;
                        validation = false;
                        errorMessage.AppendLine(Constants.ERR_ASSETMISMATCH);
                    }
                }

                // A sample counts as a duplicate when it has the same analysis type and matrix
                // type on the same day on one of the matching assets.
                var assetIds = SampleData.SelectedAssetIds(new Asset() { BuildingId = _buildingId, AssetName = AssetName.Trim(), AssetTypeId = _assetTypeId, AreaName = AreaName.Trim(), SpaceName = SpaceName.Trim() }, LimsUtil.SelectedClientOrg).Select(x => x.PropInt);

                // A typed name that matches no asset here must not repeat another asset's name.
                if (!assetIds.Any() && SampleData.IsAssetExist(AssetName.Trim(), LimsUtil.SelectedClientOrg))
                {
                    validation = false;
                    errorMessage.AppendLine(Constants.MSG_ASSETALREADYEXIST);
                }
                var dateOfSample = dateTimeSample.ToDateTimeString(Constants.FORMAT_DATETIMESYNC);
                var existingSampleId = SampleData.CheckExistingSampleData(_analysisTypeId, MatrixTypeId, dateOfSample, string.Join(',', assetIds));
                if (existingSampleId != 0 && existingSampleId != _sampleId)
                {
                    validation = false;
                    // The same moment is told apart from the same day.
                    errorMessage.AppendLine(SampleData.GetSamplesById(existingSampleId)?.DateOfSample == dateOfSample ? Constants.ERR_DUPLICATEDATETIME : Constants.ERR_SAMPLEEXIST);
                }
            }

            ErrorMsg = errorMessage.ToString();
            // The error panel is shown exactly when there is at least one message.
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
                Visiblity();
            }
            catch (Exception ex) when (ex != null)
            {
                Logger.LogException(SAMPLEDETAILSPAGEVIEWMODEL, nameof(OnControlFocused), ex.Message, ex, ex.StackTrace);
            }
        }

        /// <summary>
        /// Visiblity.
        /// </summary>
        private void Visiblity()
        {
            // Hides both suggestion lists.
            IsAreaVisible = false;
            IsAssetVisible = false;
        }

        #endregion Private Methods
    }
}
