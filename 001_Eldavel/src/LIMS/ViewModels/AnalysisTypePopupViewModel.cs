/*
 * Backs a popup that lists analysis types so the user can pick one for a sample. The constructor
 * loads the full list and points the static LoadDataAction at this instance's EditData. The opener
 * then invokes that action with the sample id and matrix, which reloads the list with the sample's
 * current type marked. Typing a search refilters the list from the data source. Tapping a row
 * closes the popup and passes the chosen type id to the sample details page, and Back pops the
 * page and reloads sample details with the stored id and matrix.
 */
using Eldavel.Mobile.Shared;
using Eldavel.Mobile.Shared.Data.LIMS;
using Eldavel.Mobile.Shared.Forms.ViewModels;
using Eldavel.Mobile.Shared.Logging;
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
    public class AnalysisTypePopupViewModel : BaseViewModel
    {
        #region private members

        private const string ANALYSISTYPEPOPUPVIEWMODEL = "AnalysisTypePopupViewModel";
        private string _cocNo;

        private string _searchText;
        /// <summary>
        /// Matrix and SampleId are set only by EditData and handed back to sample details by Back;
        /// before EditData runs they are null and 0.
        /// </summary>
        private string Matrix;
        private int SampleId;
        private List<AnalysisType> _filterItems;
        private List<AnalysisType> _searchFilteredItems;
        private ObservableCollection<AnalysisTypeSamples> _analysisTypeList;
        private bool _isDataVisible;

        #endregion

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

        public List<AnalysisType> SearchFilteredItems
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

        public List<AnalysisType> FilterItems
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

        public ObservableCollection<AnalysisTypeSamples> AnalysisTypeList
        {
            get => _analysisTypeList;
            set
            {
                if (_analysisTypeList == value) 
                    return;
                
                _analysisTypeList = value;
                OnPropertyChanged(nameof(AnalysisTypeList));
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

        public string CocNo
        {
            get => _cocNo;
            set
            {
                if (_cocNo == value) 
                    return;

                _cocNo = value;
                OnPropertyChanged(nameof(CocNo));
            }
        }

        #endregion

        #region Commands

        public System.Windows.Input.ICommand SearchCommand { get; set; }

        public System.Windows.Input.ICommand GridCommand { get; set; }

        public static Action<int, string> LoadDataAction { get; set; }
        public System.Windows.Input.ICommand BackCommand { get; set; }

        #endregion

        public AnalysisTypePopupViewModel()
        {
            SearchCommand = new Command(OnSearch);
            GridCommand = new Command(OnSave);
            IsDataVisible = true;
            BackCommand = new Command(Back);
            LoadData();
            // Clearing first leaves only this instance's EditData on the static delegate, so an
            // earlier popup no longer receives loads.
            if (LoadDataAction != null)
                LoadDataAction = null;

            LoadDataAction += EditData;
        }

        private void Back(object obj)
        {
            try
            {
                MainMasterDetailPage.PopPageAction?.Invoke();
                // Pops the current page first, then reloads sample details with the id and matrix
                // stored by EditData.
                SampleDetailsPageViewModel.LoadDataAction?.Invoke(SampleId ,Matrix);
            }
            catch (Exception e) when (e != null)
            {
                Logger.LogException(ANALYSISTYPEPOPUPVIEWMODEL, "Back", e.Message, e, e.StackTrace);
            }
        }

        private void LoadData()
        {
            // Full list shown until EditData or a search replaces it.
            AnalysisTypeList = new ObservableCollection<AnalysisTypeSamples>(SampleData.GetAnalysisTypeBySamples);
        }
        private void EditData(int sampleId, string matrix)
        {
            SampleId = sampleId;
            Matrix = matrix;
            var sample = SampleData.GetSamplesById(SampleId);
            CocNo = "SAMPLE " + sample.CocNo;
            // Marks the row whose id matches the sample's analysis type, then puts rows with a
            // non-empty name first. OrderByDescending on the bool sorts true before false and
            // keeps the source order within each group.
            AnalysisTypeList = new ObservableCollection<AnalysisTypeSamples>(SampleData.GetAnalysisTypeBySamples
                .Select(x =>
                {
                    if (sample.AnalysisTypeId == x.AnalysisTypeId) x.IsAnalysisSelected = true;
                    return x;
                }).ToList().OrderByDescending(x => !string.IsNullOrEmpty(x.AnalysisTypeName)));
        }

	  #region private methods

        private void OnSave(object obj)
        {
            // The command parameter is the tapped row's Grid, whose BindingContext is the
            // AnalysisTypeSamples item.
            var item = (obj as Grid).BindingContext as AnalysisTypeSamples;
            PopupNavigation.Instance.PopAsync();
            // Hands the chosen id to the sample details page through its static action; nothing is
            // saved here.
            SampleDetailsPageViewModel.LoadDataAnalysisType?.Invoke(item.AnalysisTypeId);
        }

        private void OnSearch(object obj)
        {
            try
            {
                // Lower-cases the entered text before filtering; a null parameter leaves
                // SearchText null.
                SearchText = obj?.ConvertToString().ToLowerInvariant();
                SearchChange(SearchText);
            }
            catch (Exception e) when (e != null)
            {
                Logger.LogException(ANALYSISTYPEPOPUPVIEWMODEL, "OnSearch", e.Message, e, e.StackTrace);
            }
        }

        public void SearchChange(string searchText)
        {
            // Filters a fresh pass over the source on each call, so results follow source order
            // rather than the named-first order EditData applies.
            AnalysisTypeList =
                new ObservableCollection<AnalysisTypeSamples>(
                    SampleData.GetAnalysisTypeBySamples.Where(x => x.AnalysisTypeName.StringContains(searchText)));
        }

        #endregion
    }
}
