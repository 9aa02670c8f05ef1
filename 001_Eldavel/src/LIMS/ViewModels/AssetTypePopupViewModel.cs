/*
 * Backs a popup that lists asset types so the user can pick one for a sample. The constructor
 * loads every asset type and points the static LoadDataAction at this instance's EditData. The
 * opener invokes that action with a job id so the popup can find the job's building. Searching
 * refilters the list from the data source. Tapping a row closes the popup and passes the asset
 * type id to the sample details page, and Back pops the page and reloads job details with the
 * stored building id.
 */
using Eldavel.Mobile.Shared;
using Eldavel.Mobile.Shared.Data.LIMS;
using Eldavel.Mobile.Shared.Forms.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Eldavel.Mobile.Shared.Models.LIMS;
using LIMS.Views;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace LIMS.ViewModels
{
    public class AssetTypePopupViewModel : BaseViewModel
    {
        private string _searchText;
        private int _jobId;
        /// <summary>
        /// Building of the job, set in EditData and passed back to job details by Back; 0 until
        /// EditData runs.
        /// </summary>
        private int BuildingId;

        #region public properties

        public string SearchText
        {
            get => _searchText;
            set
            {
                if (_searchText == value) 
                    return;
                _searchText = value;
                OnPropertyChanged(nameof(SearchText));
            }
        }

        public int JobId
        {
            get => _jobId;
            set
            {
                if (_jobId == value) 
                    return;

                _jobId = value;
                OnPropertyChanged(nameof(JobId));
            }
        }

        private List<SysMatrixType> _filterItems;

        public List<SysMatrixType> SearchFilteredItems
        {
            get => _searchFilteredItems;
            set
            {
                if (_searchFilteredItems == value) 
                    return;
                
                _searchFilteredItems = value;
                OnPropertyChanged(nameof(SearchFilteredItems));
            }
        }

        public List<SysMatrixType> FilterItems
        {
            get => _filterItems;
            set
            {
                if (_filterItems == value) 
                    return;
                
                _filterItems = value;
                OnPropertyChanged(nameof(FilterItems));
            }
        }

        private ObservableCollection<AssetType> _assetTypeList;
        private List<SysMatrixType> _searchFilteredItems;
        private bool _isDataVisible;

        public ObservableCollection<AssetType> AssetTypeList
        {
            get => _assetTypeList;
            set
            {
                if (_assetTypeList == value) 
                    return;

                _assetTypeList = value;
                OnPropertyChanged(nameof(AssetTypeList));
            }
        }

        public bool IsDataVisible
        {
            get => _isDataVisible;
            set
            {
                if (_isDataVisible == value) 
                    return;

                _isDataVisible = value;
                OnPropertyChanged(nameof(IsDataVisible));
            }
        }
        #endregion
        public static Action<int> LoadDataAction { get; set; }
        public AssetTypePopupViewModel()
        {
            SearchCommand = new Command(OnSearch);
            GridCommand = new Command(OnAssetTypeSelected);
            BackCommand = new Command(Back);
            IsDataVisible = true;
            LoadData();
            // Clearing first leaves only this instance's EditData on the static delegate, so
            // earlier popups no longer receive loads.
            if (LoadDataAction != null)
                LoadDataAction = null;

            LoadDataAction += EditData;
        }
        private void LoadData()
        {
            AssetTypeList = new ObservableCollection<AssetType>(SampleData.AssetTypes);
        }

        private void EditData(int jobId)
        {
            JobId = jobId;
            // Takes the first building and site record returned for the job and keeps only its
            // BuildingId.
            var building = SampleData.GetBuildingAndSiteIds(JobId).FirstOrDefault();
            BuildingId = building.BuildingId;
        }

        private void OnAssetTypeSelected(object obj)
        {
            // The parameter is the tapped row's Grid, whose BindingContext is the AssetType shown
            // in that row.
            var item = (obj as Grid).BindingContext as AssetType;
            PopupNavigation.Instance.PopAsync();
            // The selected id reaches the sample details page through its static action; nothing
            // is saved here.
            SampleDetailsPageViewModel.LoadDataAsset?.Invoke(item.AssetTypeId);
        }

        #region Commands
        public System.Windows.Input.ICommand SearchCommand { get; set; }

        public System.Windows.Input.ICommand GridCommand { get; set; }
        public System.Windows.Input.ICommand BackCommand { get; set; }
        #endregion

        private void OnSearch(object obj)
        {
            // Any exception from the search is caught and dropped without logging.
            try
            {
                // Search text is lower-cased before filtering; a null parameter leaves SearchText
                // null.
                SearchText = obj?.ConvertToString().ToLowerInvariant();
                SearchChange(SearchText);
            }
            catch (Exception e) when (e != null)
            {
            }
        }

        public void SearchChange(string searchText)
        {
            // Each search filters the full source, not the previous result.
            AssetTypeList =
                new ObservableCollection<AssetType>(
                    SampleData.AssetTypes.Where(x => x.AssetTypeName.StringContains(searchText)));
        }

        private void Back(object obj)
        {
            try
            {
                // Pops the current page, then reloads job details for the stored building; any
                // exception is caught and dropped.
                MainMasterDetailPage.PopPageAction?.Invoke();
                JobDetailsPageViewModel.LoadDataAction?.Invoke(BuildingId);
            }
            catch (Exception e) when (e != null)
            {
            }
        }
    }
}
