/*
 * Drives the job details screen for one building: it shows the company, the job reference, the
 * save time, sample counts and the list of samples grouped by matrix type, and it saves the job
 * through SampleData. Other view models reach it through the static LoadDataAction, which runs
 * EditData for a building id and fills every bound property. The commands then use the fields that
 * EditData set (BuildingId, JobId, JobRef). AddSample first saves the job and then opens the
 * matrix type page. SaveJob opens the submit popup, and the back command saves the job and returns
 * to the previous page. Navigation goes through static delegates on MainMasterDetailPage and on
 * the next page's view model.
 */
using Eldavel.Mobile.Shared.Data.LIMS;
using Eldavel.Mobile.Shared.Forms.ViewModels;
using Eldavel.Mobile.Shared.Models.LIMS;
using Eldavel.Mobile.Shared.Logging;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using System.Windows;
using Eldavel.Mobile;
using Eldavel.Mobile.Shared.Forms.Interfaces;
using LIMS.Views;
using System.Diagnostics;
using LIMS.Views.Popups;
using Rg.Plugins.Popup.Services;
using Eldavel.Mobile.Shared;

namespace LIMS.ViewModels
{
    public class JobDetailsPageViewModel : BaseViewModel
    {
        const string JOBDETAILSPAGEVIEWMODEL = "JobDetailsPageViewModel";

        private ObservableCollection<MatrixTypeSample> _sampleList;
        private ObservableCollection<BuildingSite> BuildingList;
        /// <summary>
        /// JobId is 0 until EditData finds a saved job for the building or AddSample saves one.
        /// SaveJob and RedirectToSelectSamplePage pass on whatever value it holds.
        /// </summary>
        private int _buildingId, JobId;
        private string _buildingName, _jobRef, _updatedDateTime, _noOfSamples, _draft, _companyName, _draftColor;
        private bool _isDataVisible, _isSaved;
        public string CompanyName { get { return _companyName; } set { if (_companyName != value) { _companyName = value; OnPropertyChanged(nameof(CompanyName)); } } }
        public string AssignedTo => (AppSettings.LocalUser?.FullName);
        public bool IsDataVisible { get { return _isDataVisible; } set { if (_isDataVisible != value) { _isDataVisible = value; OnPropertyChanged(nameof(IsDataVisible)); } } }
        public string BuildingName { get { return _buildingName; } set { if (_buildingName != value) { _buildingName = value; OnPropertyChanged(nameof(BuildingName)); } } }
        public int BuildingId { get { return _buildingId; } set { if (_buildingId != value) { _buildingId = value; OnPropertyChanged(nameof(BuildingId)); } } }
        public string NoOfSamples { get { return _noOfSamples; } set { if (_noOfSamples != value) { _noOfSamples = value; OnPropertyChanged(nameof(NoOfSamples)); } } }
        public string JobRef { get { return _jobRef; } set { if (_jobRef != value) { _jobRef = value; OnPropertyChanged(nameof(JobRef)); } } }
        /// <summary>
        /// IsSaved is true while the job is a draft and false once it is completed.
        /// InsertOrUpdateJob stores it inverted (true becomes 0), and EditData reads it back the
        /// same way.
        /// </summary>
        public bool IsSaved { get { return _isSaved; } set { if (_isSaved != value) { _isSaved = value; OnPropertyChanged(nameof(IsSaved)); } } }
        public string UpdatedDateTime { get { return _updatedDateTime; } set { if (_updatedDateTime != value) { _updatedDateTime = value; OnPropertyChanged(nameof(UpdatedDateTime)); } } }
        public string Draft { get { return _draft; } set { if (_draft != value) { _draft = value; OnPropertyChanged(nameof(Draft)); } } }
        public string DraftColor { get { return _draftColor; } set { if (_draftColor != value) { _draftColor = value; OnPropertyChanged(nameof(DraftColor)); } } }

        public ObservableCollection<MatrixTypeSample> SampleList { get { return _sampleList; } set { if (_sampleList != value) { _sampleList = value; OnPropertyChanged(nameof(SampleList)); } } }

        /// <summary>
        /// The action is static, so every instance shares one slot. The constructor clears it
        /// before subscribing, so only the most recently built view model answers an invoke.
        /// </summary>
        public static Action<int> LoadDataAction { get; set; }
        public ICommand GridCommand { get; set; }

        public ICommand AddCommand { get; set; }

        public ICommand BackCommand { get; set; }
        
        public ICommand SaveCommand { get; set; }
        public JobDetailsPageViewModel()
        {
            AddCommand = new Command(AddSample);
            SaveCommand = new Command(SaveJob);
            BackCommand = new Command(UpdateJob);
            GridCommand = new Command(RedirectToSelectSamplePage);

            if (LoadDataAction != null)
            {
                LoadDataAction = null;
            }

            // LoadData runs before EditData is subscribed, so a fresh page starts with the draft
            // defaults until a building id arrives.
            LoadData();
            LoadDataAction += EditData;
        }

        private void LoadData()
        {
            var buildingList = SampleData.GetBuildingsByHistory();
            // The full building history is kept here so that EditData can later pick out the one
            // building it is given.
            BuildingList = new ObservableCollection<BuildingSite>(buildingList);
            IsSaved = true;
            Draft = "Draft";
            DraftColor = "#FFA500";

            // FirstOrDefault returns null when no organisation matches LimsUtil.SelectedOrg; the
            // company name then stays empty.
            var selectedOrg = new ObservableCollection<Organisation>(LimsUtil.Orgs).FirstOrDefault(x => x.OrgID == LimsUtil.SelectedOrg);
            CompanyName = selectedOrg?.CompanyName;
        }

        private void RedirectToSelectSamplePage(object obj)
        {
            try
            {
                // The command parameter is expected to be the tapped Grid, whose BindingContext is
                // the sample group. A missing model makes the invoke below throw, and the catch
                // logs it.
                var matrixTypeModel = ((obj as Grid)?.BindingContext as MatrixTypeSample);
                // The page is pushed before its LoadDataAction is invoked, so a view model built
                // during the push can receive the matrix type and JobId.
                MainMasterDetailPage.PushPageAction?.Invoke(new SelectSamplesPage());
                SelectSamplesPageViewModel.LoadDataAction?.Invoke(matrixTypeModel.MatrixTypeId, matrixTypeModel.MatrixType, JobId);
            }
            catch (Exception ex)
            {
                Logger.LogException(JOBDETAILSPAGEVIEWMODEL, "OnAddJob", ex.Message, ex, ex.StackTrace);
            }
        }

        private void AddSample(object obj)
        {
            try
            {
                // A job cannot be saved without a reference, so an empty or null JobRef stops here
                // with an alert.
                if (JobRef == null || JobRef == "")
                {
                    DependencyService.Get<INotification>().Alert(Constants.ERR_JOBREFEMPTY, TSpan.TLong);
                    return;
                }

                var buildingJob = SampleData.GetJobByBuildingId(BuildingId);
                var referencedJobId = SampleData.JobRefCheck(JobRef);
                // JobRefCheck returns a nonzero job id when the reference is already in use. That
                // id must belong to this building's job. For example, with the building's job at
                // id 5, a result of 7 (or no job for the building) blocks the save, while 5 or 0
                // lets it go ahead.
                if (referencedJobId != 0)
                {
                    if (buildingJob?.JobId != referencedJobId || buildingJob == null)
                    {
                        DependencyService.Get<INotification>().Alert(Constants.ERR_JOBREF, TSpan.TLong);
                        return;
                    }
                }
                // The new id is kept in JobId and handed to MatrixTypePage through its LoadDataAction.
                JobId =InsertOrUpdateJob();
                MainMasterDetailPage.PushPageAction?.Invoke(new MatrixTypePage());
                MatrixTypePageViewModel.LoadDataAction?.Invoke(JobId);
            }
            catch (Exception ex)
            {
                Logger.LogException(JOBDETAILSPAGEVIEWMODEL, "AddSample", ex.Message, ex, ex.StackTrace);
                return;
            }
        }

        private void SaveJob(object obj)
        {
            try
            {
                // JobId is the field set by EditData or AddSample; it stays 0 while the building
                // has no saved job.
                if (SampleData.GetSamplesCollectedbyJobId(JobId) == 0)
                {
                    DependencyService.Get<INotification>().Alert("No sample collected", TSpan.TLong);
                    return;
                }

                if (SampleData.GetJobByBuildingId(BuildingId) == null)
                {
                    DependencyService.Get<INotification>().Alert(Constants.ERR_NOSAMPLES, TSpan.TLong);
                    return;
                }
                // PushAsync is not awaited. The popup's LoadDataAction is invoked straight after
                // with the current JobId.
                PopupNavigation.Instance.PushAsync(new SubmitJobPopup());
                SubmitJobPopupViewModel.LoadDataAction?.Invoke(JobId);
            }
            catch (Exception ex)
            {
                Logger.LogException(JOBDETAILSPAGEVIEWMODEL, "SaveJob", ex.Message, ex, ex.StackTrace);
            }
        }
        private void UpdateJob(object obj)
        {
            try
            {
                var buildingJob = SampleData.GetJobByBuildingId(BuildingId);
                var referencedJobId = SampleData.JobRefCheck(JobRef);
                if (referencedJobId != 0)
                {
                    // On a reference clash the back command leaves without saving, but it still
                    // pops the page and runs AddJobPageViewModel's LoadDataAction just like the
                    // normal path.
                    if (buildingJob?.JobId != referencedJobId || buildingJob == null)
                    {
                        MainMasterDetailPage.PopPageAction?.Invoke();
                        AddJobPageViewModel.LoadDataAction?.Invoke();
                        return;
                    }
                }
                // With an empty reference nothing is saved, and the page is simply popped.
                if (JobRef != null && JobRef != "")
                {
                    InsertOrUpdateJob();
                }
                MainMasterDetailPage.PopPageAction?.Invoke();
                AddJobPageViewModel.LoadDataAction?.Invoke();
            }
            catch (Exception ex)
            {
                Logger.LogException(JOBDETAILSPAGEVIEWMODEL, "UpdateJob", ex.Message, ex, ex.StackTrace);
            }
        }

        private int InsertOrUpdateJob()
        {
            var job = new Job
            {
                JobRef = JobRef,
                BuildingId = BuildingId,
                UpdatedDateTime = DateTime.UtcNow,
                IsSaved = IsSaved?0:1
            };
            // The id returned by SampleData is what AddSample keeps in JobId. UpdateJob ignores
            // it.
            return SampleData.InsertOrUpdateJob(job);
        }

        private void EditData(int buildingId)
        {
            // Select writes the display name into every building before Where keeps the ones whose
            // id matches. For example, CompanyName "Org", site "Site 1" and building "Block A"
            // give "Org, Site 1, Block A". BuildingList is then replaced by the filtered list.
            BuildingList = new ObservableCollection<BuildingSite>(BuildingList.Select(x => { x.BuildingSiteName = CompanyName + ", " + x.SiteName + ", " + x.BuildingName; return x; }).Where(x => x.BuildingId == buildingId).ToList());
            // At least one building with the given id must be in the list, because the first match
            // provides the heading.
            BuildingName = BuildingList[0].BuildingSiteName;
            BuildingId = buildingId;
            if (SampleData.GetJobByBuildingId(buildingId) != null)
            {
                var job = SampleData.GetJobByBuildingId(buildingId);
                JobRef = job.JobRef;
                // InsertOrUpdateJob stores UpdatedDateTime in UTC; it is shown in local time.
                var saved = job.UpdatedDateTime.ToLocalTime();
                var time = saved.ToString("HH:mm");
                var date = saved.ToString("dd/MM/yyyy");
                UpdatedDateTime = "Saved:" + time + ", " + date;
                JobId = job.JobId;
                // The text combines collected and total counts. For example, 3 collected out of 10
                // reads "3 of 10 Samples added".
                NoOfSamples = SampleData.GetSamplesCollectedbyJobId(JobId) + " of " + SampleData.GetAllSampleCount(JobId) + " Samples added";
                var samplesList = SampleData.GetSamplesAndMatrix(JobId);
                if (samplesList != null)
                {
                    // Each group's label comes from its count, so 4 becomes "4 Samples". The list
                    // is shown only when SampleData returns a list.
                    SampleList = new ObservableCollection<MatrixTypeSample>(samplesList.Select(x => { x.TotalSampleCount = x.NoOfSamples + " Samples"; return x; }).ToList());
                    IsDataVisible = true;
                }
                // A stored value of 1 marks the job completed and shows it in green. Any other
                // value is treated as a draft and shown in orange.
                if (job.IsSaved == 1)
                {
                    IsSaved = false;
                    Draft = "Completed";
                    DraftColor = "#90F066";
                    return;
                }
                IsSaved = true;
                Draft = "Draft";
                DraftColor = "#FFA500";
                return;

            }
            // No job yet for this building: shows the current local time as a placeholder and hides
            // the sample list.
            UpdatedDateTime = "Saved:" + DateTime.Now.ToString("HH:mm") + ", " + DateTime.Now.ToString("dd/MM/yyyy");
            NoOfSamples = "Please add samples";
            IsDataVisible = false;
        }
    }
}
