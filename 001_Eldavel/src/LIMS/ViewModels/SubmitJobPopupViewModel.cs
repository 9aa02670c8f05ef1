/*
 * Backs the confirmation popup that submits a job. Its static LoadDataAction runs EditData with
 * the job id, which picks the prompt by comparing the job's collected and total sample counts.
 * Confirming deletes the job's samples, marks the job saved, closes the popup and the page behind
 * it, and reloads the samples list. Cancelling only closes the popup.
 */
using System;
using System.Windows.Input;
using Eldavel.Mobile.Shared.Data.LIMS;
using Eldavel.Mobile.Shared.Forms.Interfaces;
using Eldavel.Mobile.Shared.Forms.ViewModels;
using Eldavel.Mobile.Shared.Logging;
using LIMS.Views;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace LIMS.ViewModels
{
    public class SubmitJobPopupViewModel : BaseViewModel
    {
         #region ***                   --- Variables ---                    ***

        private string _message;
        private int _jobId;

        #endregion
        #region ***                             --- Properties ---                        ***

        public string Message
        {
            get { return _message; }
            set
            {
                if (_message != value)
                {
                    _message = value;
                    OnPropertyChanged(nameof(Message));
                }
            }
        }

        public ICommand AddCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        #endregion

                #region ***                   --- Action(s) ---                    ***
        /// <summary>
        /// Takes the job id. The constructor clears and rebinds it, so only the newest instance
        /// handles it.
        /// </summary>
        public static Action<int> LoadDataAction { get; set; }
        #endregion

        #region ***                   --- Constructor(s) ---               ***
        public SubmitJobPopupViewModel()
        {
            if (LoadDataAction != null)
            {
                LoadDataAction = null;
            }

            LoadDataAction += EditData;
            AddCommand =new Command(SubmitJob);
            CancelCommand = new Command(OnCancelClicked);
        }
         #endregion

         /// <summary>
         /// Example: with 4 of 4 samples collected the plain prompt is shown; with 3 of 4, the
         /// prompt adds that unused COC numbers will be deleted.
         /// </summary>
         private void EditData(int jobId)
        {
            _jobId = jobId;

            var collectedCount = SampleData.GetSamplesCollectedbyJobId(jobId);
            var totalCount = SampleData.GetAllSampleCount(jobId);
            Message=(collectedCount==totalCount) ? "Do you want to proceed?" :"Do you want to proceed?.If so unused COC numbers will be deleted";
        }
        private static void OnCancelClicked(object obj)
         {
         try
                {
                    // PopAsync is not awaited, so only exceptions thrown before it returns its
                    // task reach the empty catch.
                    PopupNavigation.Instance.PopAsync(true);
                }
                catch (Exception e) when (e != null)
                {
                }
            }

        /// <summary>
        /// Steps run in order: the job's samples are deleted, the job is flagged through
        /// UpdateJobIsSave(_jobId, 1) so SelectSamplesPageViewModel later reads IsSaved as false,
        /// the popup closes, a notification shows, the current page is popped and the samples page
        /// reloads. _jobId is set only by EditData, so the action must run before this command, or
        /// the job id stays 0.
        /// </summary>
        private void SubmitJob(object obj)
        {
            SampleData.DeleteSamplesByJobId(_jobId);
            SampleData.UpdateJobIsSave(_jobId, 1);
            PopupNavigation.Instance.PopAsync(true);
            DependencyService.Get<INotification>().Alert("Submitted the jobs successfully", TSpan.TLong);
            MainMasterDetailPage.PopPageAction.Invoke();
            SamplesPageViewModel.LoadDataAction?.Invoke();
        }
        }
    }
