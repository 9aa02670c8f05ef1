/*
 * Shows the locally stored samples as a list page and lets the user open, add or delete them. The
 * constructor wires the three commands and makes LoadData the only handler of the static
 * LoadDataAction, so other view models, such as the organisation and submit popups, can refresh
 * this page without holding a reference to it. LoadData refills SampleList, flips the two
 * visibility flags and rebinds the static ConfirmResponseAction that the delete confirmation calls
 * back. Deletion takes two steps: OnDeleteSampleAsync remembers the tapped sample in
 * _selectedSample, and ConfirmResponse later acts on it and reloads.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Eldavel.Mobile;
using Eldavel.Mobile.Shared.Data.LIMS;
using Eldavel.Mobile.Shared.Forms.Components.Alerts;
using Eldavel.Mobile.Shared.Forms.ViewModels;
using Eldavel.Mobile.Shared.Logging;
using Eldavel.Mobile.Shared.Models.LIMS;
using Eldavel.Mobile.Shared.Sync;
using LIMS.Views;
using Xamarin.Forms;

namespace LIMS.ViewModels
{
    public class SamplesPageViewModel : BaseViewModel
    {
        #region ***                   --- Constants ---                   ***
        /// <summary>
        /// Tag passed to Logger.LogException to mark entries from this class.
        /// </summary>
        private const string SAMPLESPAGEVIEWMODEL = "SamplesPageViewModel";
        #endregion

        #region ***                   --- Variables ---                    ***
        private bool _isDataVisible;
        private string _response;
        private AssetSample _selectedSample;
        private ObservableCollection<AssetSample> _sampleList;
        #endregion

        #region ***                   --- Properities ---                  ***
        /// <summary>
        /// True while the list is empty or still loading. It starts true through the initializer on
        /// _isNoDataVisible, so the placeholder shows before the first load. LoadData keeps it
        /// opposite to IsDataVisible.
        /// </summary>
        public bool IsNoDataVisible
        {
            get { return _isNoDataVisible; }
            set
            {
                if (_isNoDataVisible != value)
                {
                    _isNoDataVisible = value;
                    OnPropertyChanged(nameof(IsNoDataVisible));
                }
            }
        }
        public bool IsDataVisible
        {
            get { return _isDataVisible; }
            set
            {
                if (_isDataVisible != value)
                {
                    _isDataVisible = value;
                    OnPropertyChanged(nameof(IsDataVisible));
                }
            }
        }
        /// <summary>
        /// Placeholder text. It is set to "Loading..." at the start of a load and changed only when
        /// no samples are found. When samples exist it keeps "Loading..." but is hidden by
        /// IsNoDataVisible.
        /// </summary>
        public string Response
        {
            get { return _response; }
            set
            {
                if (_response != value)
                {
                    _response = value;
                    OnPropertyChanged(nameof(Response));
                }
            }
        }

        public ObservableCollection<AssetSample> SampleList
        {
            get { return _sampleList; }
            set
            {
                if (_sampleList != value)
                {
                    _sampleList = value;
                    OnPropertyChanged(nameof(SampleList));
                }
            }
        }
        public static int SampleId { get; set; }
        public ICommand GridCommand { get; set; }
        public ICommand AddCommand { get; set; }
        public ICommand DeleteCommand { get; set; }
        #endregion

        #region ***                   --- Action(s) ---                    ***
        /// <summary>
        /// Static so other view models can trigger a reload; it holds only the handler of the most
        /// recently constructed instance.
        /// </summary>
        public static Action LoadDataAction { get; set; }
        /// <summary>
        /// Callback handed to the delete confirmation alert; it receives the user's answer as a
        /// boxed bool.
        /// </summary>
        public static Action<object> ConfirmResponseAction { get; set; }

         #endregion

        #region ***                   --- Private member data ---              ***
        private bool _isNoDataVisible = true;
        #endregion

        #region ***                   --- Constructor(s) ---               ***
        public SamplesPageViewModel()
        {
            try
            {
                GridCommand = new Command(OnSampleSelected);
                AddCommand = new Command(OnAddJob);
                DeleteCommand = new Command(OnDeleteSampleAsync);
                // Clearing before += leaves exactly one subscriber, so an older instance of this
                // view model stops receiving reloads.
                if (LoadDataAction != null)
                {
                    LoadDataAction = null;
                }

                LoadDataAction += LoadData;
            }
            catch (Exception e) when (e != null)
            {
                Logger.LogException(SAMPLESPAGEVIEWMODEL, SAMPLESPAGEVIEWMODEL, e.Message, e, e.StackTrace);
            }
        }
        #endregion

        private void LoadData()
        {

            // While a sync runs, nothing is loaded and the loading page is shown instead, posted
            // to the main thread so it runs there whichever thread called LoadData.
            if(SyncService.Instance.IsSynchronizing)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                   
                    DependencyService.Get<Eldavel.Mobile.Shared.Forms.Interfaces.ILoading>().ShowLoadingPage();
                 });
            }
            else
            {
                // Rebinding here rather than in the constructor means the confirmation always
                // calls back into the instance that last loaded data.
                if (ConfirmResponseAction != null)
                {
                    ConfirmResponseAction = null;
                }
                ConfirmResponseAction += ConfirmResponse;


                Response = "Loading...";

                IsNoDataVisible = true;
                // Each sample's DateOfSample is replaced with ToLongDateString of
                // ConvertDateTime's result, so the list shows a long date text instead of the
                // stored value.
                var samples = SampleData.Samples;
                if (samples.Any())
                {
                    // A new collection is assigned rather than editing the old one, so the setter
                    // raises a single change for SampleList.
                    SampleList = new ObservableCollection<AssetSample>(samples.Select(x =>
                    {
                        x.DateOfSample = x.DateOfSample.ConvertDateTime().ToLongDateString();
                        return x;
                    }).ToList());
                    IsNoDataVisible = false;
                    IsDataVisible = true;
                }
                else
                {
                    // Empty store: the placeholder text changes and the list is hidden.
                    Response = "No information to display.";
          
                    IsDataVisible = false;
                    IsNoDataVisible = true;
                }
            }
        }

        /// <summary>
        /// Opens the details of a tapped row. The parameter is expected to be the row's Grid, whose
        /// BindingContext is the AssetSample. The sample is read again by id to get its JobId and
        /// MatrixTypeId, and the job's matrix entries are searched for that type to get the
        /// MatrixType name passed to the details page. A null at any step raises an exception that
        /// the catch below logs.
        /// </summary>
        private void OnSampleSelected(object obj)
        {
            try
            {
                var grid = obj as Xamarin.Forms.Grid;
                _selectedSample = grid.BindingContext as AssetSample;
                var sample = SampleData.GetSamplesById(_selectedSample.SampleId);
                var matrices = SampleData.GetSamplesAndMatrix(sample.JobId);
                var matrix = matrices.FirstOrDefault(x => x.MatrixTypeId == sample.MatrixTypeId);
                // The details page is constructed and pushed before its action is invoked. The
                // view models in this document register their static LoadDataAction in their
                // constructors, so invoking it afterwards reaches the new instance.
                MainMasterDetailPage.PushPageAction?.Invoke(new SampleDetailsPage());

                SampleDetailsPageViewModel.LoadDataAction?.Invoke(_selectedSample.SampleId,matrix.MatrixType);
            }

            catch (Exception e) when (e != null)
            {
                Logger.LogException(SAMPLESPAGEVIEWMODEL, "OnSampleSelectedAsync", e.Message, e, e.StackTrace);
            }
        }

        private void OnAddsample(object obj)
        {
            try
            {
                MainMasterDetailPage.PushPageAction?.Invoke(new AddSamplePage());
            }
            catch (Exception e) when (e != null)
            {
                Logger.LogException(SAMPLESPAGEVIEWMODEL, nameof(OnAddsample), e.Message, e, e.StackTrace);
            }
        }

        /// <summary>
        /// Bound to AddCommand, so the Add button on this page opens the job creation page.
        /// </summary>
        private void OnAddJob(object obj)
        {
            try
            {
                MainMasterDetailPage.PushPageAction?.Invoke(new AddJobPage());
            }
            catch (Exception e) when (e != null)
            {
                Logger.LogException(SAMPLESPAGEVIEWMODEL, nameof(OnAddJob), e.Message, e, e.StackTrace);
            }
        }

        /// <summary>
        /// Expects the tapped delete Image as parameter. Its BindingContext becomes the pending
        /// sample, and the answer comes back later through ConfirmResponseAction.
        /// </summary>
        private async void OnDeleteSampleAsync(object obj)
        {
            _selectedSample = (obj as Image).BindingContext as AssetSample;
            await Alert.ShowConfirmationAlertAsync(Constants.LABEL_DELETE,Constants.ALERT_DELETESAMPLE, ConfirmResponseAction);
        }
        private void ConfirmResponse(object obj)
        {
            try
            {
                // A false answer means the user declined, and nothing is removed.
                var confirm = (bool)obj;
                if (confirm==false)
                    return;
                if (_selectedSample!=null)
                {
                    // The sample's asset data is deleted first, then the sample record, and then
                    // LoadData rebuilds the list from the store.
                    SampleData.DeleteData(_selectedSample.AssetId);
                    SampleData.DeleteSample(_selectedSample.SampleId);
                    DependencyService.Get<Eldavel.Mobile.Shared.Forms.Interfaces.INotification>().Alert(Constants.MSG_RECORDDELETED, Eldavel.Mobile.Shared.Forms.Interfaces.TSpan.TLong);
                    LoadData();
                }
            }
            catch
             (Exception e) when (e != null)
            {
                Logger.LogException(SAMPLESPAGEVIEWMODEL, nameof(ConfirmResponse), e.Message, e, e.StackTrace);
            }
        }

        }
    }
