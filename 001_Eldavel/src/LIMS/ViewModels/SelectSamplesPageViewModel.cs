/*
 * Shows the samples of one matrix type within a job, with whether each has been collected. The
 * view is filled only through the static LoadDataAction, which this instance claims in its
 * constructor. That action runs EditData with the matrix id, matrix name and job id; the
 * constructor itself only sets IsSaved. EditData reads building, matrix and sample rows from
 * SampleData and builds the display strings. From here the user can open a sample's details, add a
 * sample through a popup seeded with the current count, or go back, which refreshes the previous
 * pages through their own static actions.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Eldavel.Mobile.Shared.Data.LIMS;
using Eldavel.Mobile.Shared.Forms.ViewModels;
using Eldavel.Mobile.Shared.Logging;
using Eldavel.Mobile.Shared.Models.LIMS;
using LIMS.Views;
using LIMS.Views.Popups;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace LIMS.ViewModels
{
    public class SelectSamplesPageViewModel : BaseViewModel
    {
         #region ***                   --- Constants ---                   ***
        /// <summary>
        /// Tag passed to Logger.LogException for entries from this class.
        /// </summary>
        private const string SELECTSAMPLESPAGEVIEWMODEL = "SelectSamplesPageViewModel";

        #endregion
        #region ***                   --- Variables ---                    ***

        private string _matrixName;
        private int _matrixId;
        private int _jobId;
        private string _noOfSamples;
        private ObservableCollection<SelectSamples> _sampleList;
        private bool _isSaved;
        private string _sampleMsg;
        private int _buildingId;
        #endregion
        #region ***                             --- Properties ---                        ***
         /// <summary>
         /// The job's building, set in EditData and passed back to JobDetailsPageViewModel when
         /// leaving the page.
         /// </summary>
         public int BuildingId
        { 
            get{return _buildingId;}
            set{
                if(_buildingId != value)
                {
                    _buildingId = value;
                    OnPropertyChanged(nameof(BuildingId));
                }
            }
        }
     
        public string MatrixName
        {
            get { return _matrixName; }
            set
            {
                if (_matrixName != value)
                {
                    _matrixName = value;
                    OnPropertyChanged(nameof(MatrixName));
                }
            }
        }
     
         public int JobId
        {
            get { return _jobId; }
            set
            {
                if (_jobId != value)
                {
                    _jobId = value;
                    OnPropertyChanged(nameof(JobId));
                }
            }
        }
           public int MatrixId
        {
            get { return _matrixId; }
            set
            {
                if (_matrixId != value)
                {
                    _matrixId = value;
                    OnPropertyChanged(nameof(MatrixId));
                }
            }
        }
         /// <summary>
         /// Display text rather than a number. It first holds the expected count or a prompt, then
         /// becomes "collected/expected ..." once the sample list loads.
         /// </summary>
         public string NoOfSamples
        {
            get { return _noOfSamples; }
            set
            {
                if (_noOfSamples != value)
                {
                    _noOfSamples = value;
                    OnPropertyChanged(nameof(NoOfSamples));
                }
            }
        }
         public ObservableCollection<SelectSamples> SampleList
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
        public string SamplesMsg
        {
            get { return _sampleMsg; }
            set
            {
                if (_sampleMsg != value)
                {
                    _sampleMsg = value;
                    OnPropertyChanged(nameof(SamplesMsg));
                }
            }
        }
          /// <summary>
          /// True while the job has not been submitted. EditData sets it false when
          /// SampleData.GetIsSavedJob returns 1, and SubmitJobPopupViewModel sets that flag through
          /// UpdateJobIsSave.
          /// </summary>
          public bool IsSaved
        {
            get { return _isSaved; }
            set
            {
                if (_isSaved != value)
                {
                    _isSaved = value;
                    OnPropertyChanged(nameof(IsSaved));
                }
            }
        }

        public ICommand AddCommand { get; set; }
        public ICommand GridCommand { get; set; }
        public ICommand BackCommand { get; set; }
        #endregion

                #region ***                   --- Action(s) ---                    ***
        /// <summary>
        /// Arguments are matrixId, matrixName and jobId, in that order, as EditData takes them.
        /// </summary>
        public static Action<int,string,int> LoadDataAction { get; set; }
        #endregion

        #region ***                   --- Constructor(s) ---               ***
        public SelectSamplesPageViewModel()
        {
            // Clearing first leaves this instance's EditData as the only handler.
            if (LoadDataAction != null)
            {
                LoadDataAction = null;
            }

            LoadDataAction += EditData;
            AddCommand =new Command(AddSample);
            GridCommand = new Command(RedirectToSample);
            BackCommand = new Command(Back);
            LoadData();
        }
         #endregion

        /// <summary>
        /// Only sets IsSaved, which stays true until EditData checks the job's saved flag.
        /// </summary>
        private void LoadData()
        {
            IsSaved = true;
            
        }

        /// <summary>
        /// The tapped row's Grid carries a SelectSamples as BindingContext. The page's MatrixName
        /// is passed along, since the row is not matched to a matrix here.
        /// </summary>
        private void RedirectToSample(object obj)
        {
            var grid = obj as Grid;
            var selectedSample = grid.BindingContext as SelectSamples;

            MainMasterDetailPage.PushPageAction?.Invoke(new SampleDetailsPage());
            SampleDetailsPageViewModel.LoadDataAction?.Invoke(selectedSample.SampleId,MatrixName);
        }

        /// <summary>
        /// Pops this page, then refills the matrix type page by JobId and the job details page by
        /// BuildingId, so both are reloaded after changes made here.
        /// </summary>
        private void Back(object obj)
        {
            try
            {
                MainMasterDetailPage.PopPageAction?.Invoke();
                MatrixTypePageViewModel.LoadDataAction?.Invoke(JobId);
                JobDetailsPageViewModel.LoadDataAction?.Invoke(BuildingId);
            }
            catch(Exception e) when (e != null)
            {
                Logger.LogException(SELECTSAMPLESPAGEVIEWMODEL, nameof(Back), e.Message, e, e.StackTrace);
            }
        }

        private void AddSample(object obj)
        {
            try
            {
                
                    // The popup is constructed and pushed before its action is invoked with the
                    // seed values.
                    PopupNavigation.Instance.PushAsync(new AddSamplePopup(), true);
                    // The number of samples already listed is passed to the popup; a list that was
                    // never loaded counts as 0.
                    int sampleCount = 0;
                    if (SampleList == null)
                    {
                        sampleCount = 0;
                    }
                    else
                    {
                        sampleCount = SampleList.Count();
                    }

                   
                    AddSamplePopupViewModel.LoadDataAction?.Invoke(MatrixId,JobId,sampleCount,MatrixName);
                }
                catch (Exception e) when (e != null)
                {
                    Logger.LogException(SELECTSAMPLESPAGEVIEWMODEL, nameof(Back), e.Message, e, e.StackTrace);
                }
            }
        /// <summary>
        /// Loads everything for one matrix of a job. Example: if the matrix entry has NoOfSamples 5
        /// and two rows have IsCollected 1, NoOfSamples ends as "2/5 Samples Needs to be collected"
        /// and SamplesMsg as "Select all samples".
        /// </summary>
        private void EditData(int matrixId,string matrixName,int jobId)
        {
            MatrixName =matrixName;
            MatrixId = matrixId;
            JobId = jobId;
            // The first building row returned for the job supplies BuildingId.
            var building = SampleData.GetBuildingAndSiteIds(JobId).FirstOrDefault();
          
            var matrix = SampleData.GetSamplesAndMatrix(JobId)?.FirstOrDefault(x => x.MatrixTypeId == matrixId);
            BuildingId = building.BuildingId;
            if (matrix != null)
            {
                NoOfSamples = matrix.NoOfSamples.ToString() ?? "";
                SamplesMsg=string.Format("Select all samples");
            }
            else
            {
                // No matrix entry for this type: the count text becomes a prompt to add samples.
                NoOfSamples = "Samples need to be added";
                SamplesMsg = "Add samples";
            }
            // GetSamplesForSelectSample is called twice: once to test for null and once to build
            // the list.
            if (SampleData.GetSamplesForSelectSample(matrixId, jobId) != null)
            {
                        SampleList = new ObservableCollection<SelectSamples>(SampleData.GetSamplesForSelectSample(matrixId,jobId).Select(x =>
                        {
                            // Rows without an asset name keep the AssetDetails they came with.
                            // Other rows get "asset, asset type, area, space".
                            if (x.AssetName != null)
                            {
                             x.AssetDetails = x.AssetName + ", " + x.AssetTypeName + ", " + x.AreaName + ", " + x.SpaceName;
                            }
                            
                            x.NoOfTests = "Tests :"+ x.AnalysisTypeName;
                            // Collection is true for any nonzero IsCollected, but the count below
                            // includes only rows whose IsCollected equals 1.
                            x.Collection=(x.IsCollected==0)?false:true;
                            return x;
                        }).ToList());
                // The collected count is put in front of the text set above.
                NoOfSamples=SampleList.Where(x=>x.IsCollected == 1).Count().ToString() + "/" + NoOfSamples  + " Samples Needs to be collected"; 
            }
            IsSaved = (SampleData.GetIsSavedJob(jobId)==1)?false:true ;
        }
        }
    }
