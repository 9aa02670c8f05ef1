/*
 * Lists the system matrix types, each prefixed with a letter label, and lets the user filter them
 * by a search text. The static LoadDataAction gives this view model a job id, from which EditData
 * looks up the building. Tapping a matrix type opens the sample selection page with that type and
 * the job id. Going back pops the page and asks JobDetailsPageViewModel to reload the same
 * building. Both loading and searching rebuild the list and renumber the labels from A.
 */
using Eldavel.Mobile.Shared.Data.LIMS;
using Eldavel.Mobile.Shared.Forms.ViewModels;
using Eldavel.Mobile.Shared.Models.LIMS;
using Eldavel.Mobile.Shared.Logging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using LIMS.Views;

namespace LIMS.ViewModels
{
    public class MatrixTypePageViewModel : BaseViewModel
    {
        private string _searchText;
        private int _jobId;
        private List<SysMatrixType> _filterItems, _searchFilteredItems;
        private ObservableCollection<SysMatrixType> _matrixTypeList;
        private bool _isDataVisible;
        /// <summary>
        /// The building id is set by EditData, and Back needs it to reload the job details page.
        /// </summary>
        private int BuildingId;

        public string SearchText { get { return _searchText; } set { if (_searchText != value) { _searchText = value; OnPropertyChanged(nameof(SearchText)); } } }
        public List<SysMatrixType> SearchFilteredItems { get { return _searchFilteredItems; } set { if (_searchFilteredItems != value) { _searchFilteredItems = value; OnPropertyChanged(nameof(SearchFilteredItems)); } } }
        public List<SysMatrixType> FilterItems { get { return _filterItems; } set { if (_filterItems != value) { _filterItems = value; OnPropertyChanged(nameof(FilterItems)); } } }
        public ObservableCollection<SysMatrixType> MatrixTypeList { get { return _matrixTypeList; } set { if (_matrixTypeList != value) { _matrixTypeList = value; OnPropertyChanged(nameof(MatrixTypeList)); } } }
        public bool IsDataVisible { get { return _isDataVisible; } set { if (_isDataVisible != value) { _isDataVisible = value; OnPropertyChanged(nameof(IsDataVisible)); } } }

        public static Action<int> LoadDataAction { get; set; }

        public ICommand SearchCommand { get; set; }

        public ICommand GridCommand { get; set; }

        public ICommand BackCommand { get; set; }


        public MatrixTypePageViewModel()
        {

            SearchCommand = new Command(OnSearch);
            GridCommand = new Command(RedirectToSelectSamplePage);
            BackCommand = new Command(Back);
            IsDataVisible = true;
            LoadData();

            // The action is static and shared. Clearing it first leaves EditData of the newest
            // instance as the only handler.
            if (LoadDataAction != null)
            {
                LoadDataAction = null;
            }
            LoadDataAction += EditData;
        }

        private void LoadData()
        {
            MatrixTypeList = new ObservableCollection<SysMatrixType>(SampleData.GetSysMatrixType);
            // Each item's MatrixType text is overwritten with its letter label. For example, the
            // third item "Water" becomes "C. Water".
            MatrixTypeList = new ObservableCollection<SysMatrixType>(MatrixTypeList.Select((x, c) => { x.MatrixType = (ToLetterLabel(c) + ". " + x.MatrixType); return x; }).ToList());
        }

        private void EditData(int jobId)
        {
            _jobId = jobId;
            // Only the first id pair found for the job is used.
            var ids = SampleData.GetBuildingAndSiteIds(_jobId).FirstOrDefault();
            BuildingId = ids.BuildingId;
        }

        private void RedirectToSelectSamplePage(object obj)
        {
            var matrixTypeModel = ((obj as Grid)?.BindingContext as SysMatrixType);

            MainMasterDetailPage.PushPageAction?.Invoke(new SelectSamplesPage());
            // The MatrixType passed on still carries its letter label, such as "C. Water".
            SelectSamplesPageViewModel.LoadDataAction?.Invoke(matrixTypeModel.MatrixTypeId, matrixTypeModel.MatrixType, _jobId);

        }

        private void OnSearch(object obj)
        {
            try
            {
                // A null parameter leaves SearchText null. Any other value is converted to
                // lowercase text before filtering.
                SearchText = obj?.ConvertToString().ToLowerInvariant();
                SearchChange(SearchText);
            }
            catch (Exception ex) { Logger.LogException(nameof(MatrixTypePageViewModel), nameof(OnSearch), ex.Message, ex, ex.StackTrace); }
        }

        public void SearchChange(string searchText)
        {
            MatrixTypeList = new ObservableCollection<SysMatrixType>(SampleData.GetSysMatrixType.Where(x => x.MatrixType.StringContains(searchText)));
            // Labels are given by position in the filtered list, so the first match is always "A"
            // whatever its place in the full list.
            MatrixTypeList = new ObservableCollection<SysMatrixType>(MatrixTypeList.Select((x, c) => { x.MatrixType = (ToLetterLabel(c) + ". " + x.MatrixType); return x; }).ToList());
        }

        /// <summary>
        /// Indexes 0 to 25 map to one letter (0 gives "A", 25 gives "Z"). From 26 on, a first
        /// letter is chosen by index / 26 - 1 and the second by index % 26, so 26 gives "AA", 27
        /// gives "AB" and 52 gives "BA".
        /// </summary>
        public static string ToLetterLabel(int index)
        {
            string key = "";
            if (index >= "ABCDEFGHIJKLMNOPQRSTUVWXYZ".Length)
            {
                key += "ABCDEFGHIJKLMNOPQRSTUVWXYZ"[index / "ABCDEFGHIJKLMNOPQRSTUVWXYZ".Length - 1];
            }
            key += "ABCDEFGHIJKLMNOPQRSTUVWXYZ"[index % "ABCDEFGHIJKLMNOPQRSTUVWXYZ".Length];
            return key;
        }

        private void Back(object obj)
        {
            try
            {
                MainMasterDetailPage.PopPageAction?.Invoke();
                // The job details page is popped back to and then reloaded through EditData with
                // the building id, so its sample counts are read again.
                JobDetailsPageViewModel.LoadDataAction?.Invoke(BuildingId);
            }
            catch (Exception ex) { Logger.LogException(nameof(MatrixTypePageViewModel), nameof(Back), ex.Message, ex, ex.StackTrace); }
        }
    }
}
