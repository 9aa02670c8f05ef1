/*
 * Backs a popup that adds a chosen number of new samples to a job and matrix type, holding the job
 * to at most 20 samples. The opener constructs the view model, which points the static
 * LoadDataAction at this instance's EditData, and then invokes LoadDataAction with the matrix id,
 * job id, existing sample count and matrix name. The increment, decrement and typed-entry commands
 * keep SampleCount in range. AddCommand then writes one sample per count, numbering CoC values on
 * from the number stored in the application settings and storing the last one back, then closes
 * the popup and asks the samples page to reload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eldavel.Mobile;
using Eldavel.Mobile.Data.LMV;
using Eldavel.Mobile.Shared;
using Eldavel.Mobile.Shared.Data.LIMS;
using Eldavel.Mobile.Shared.Forms.Interfaces;
using Eldavel.Mobile.Shared.Forms.ViewModels;
using Eldavel.Mobile.Shared.Logging;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace LIMS.ViewModels
{
    public class AddSamplePopupViewModel : BaseViewModel
    {
        #region private members

        /// <summary>
        /// Class name passed to Logger.LogException as the source of each logged error.
        /// </summary>
        private const string ADDSAMPLEPOPUPVIEWMODEL = "AddSamplePopupViewModel";
        private bool _isCancelVisible;
        private int _sampleCount;
        private int _jobId;
        private int _sampleLength;
        private string _matrixName;
        /// <summary>
        /// Last count SampleChanged kept; a rejected entry reverts to this value.
        /// </summary>
        private int _lastSampleCount;
        private int _matrixId;
        /// <summary>
        /// Customer name looked up for the job in EditData and copied onto each new sample.
        /// </summary>
        private string _customer;

        #endregion

        #region Commands

        public System.Windows.Input.ICommand AddCommand { get; set; }
        public System.Windows.Input.ICommand CancelCommand { get; set; }

        public System.Windows.Input.ICommand IncrementCommand { get; set; }

        public System.Windows.Input.ICommand DecrementCommand { get; set; }

        /// <summary>
        /// Static so the opener can reach the current popup; the constructor replaces any earlier
        /// handler, so only the newest instance receives the data.
        /// </summary>
        public static Action<int, int, int, string> LoadDataAction { get; set; }

        public System.Windows.Input.ICommand SampleChangedCommand { get; set; }
        #endregion

        #region public properties

        /// <summary>
        /// Null when no local user is set; GenerateCocNo builds its initials from this name.
        /// </summary>
        public string Name => AppSettings.LocalUser?.FullName;

        public int SampleCount
        {
            get => _sampleCount;
            set
            {
                if (_sampleCount == value) 
                    return;
                
                _sampleCount = value;
                OnPropertyChanged(nameof(SampleCount));
            }
        }

        public int SampleLength
        {
            get => _sampleLength;
            set
            {
                if (_sampleLength == value)
                    return;
                _sampleLength = value;
                OnPropertyChanged(nameof(SampleLength));
            }
        }

        public int MatrixId
        {
            get => _matrixId;

            set
            {
                if (_matrixId == value) 
                    return;
                _matrixId = value;
                OnPropertyChanged(nameof(MatrixId));
            }
        }
        
        public bool IsCancelVisible
        {
            get => _isCancelVisible;
            set
            {
                if (_isCancelVisible == value) 
                    return;
                _isCancelVisible = value;
                OnPropertyChanged(nameof(IsCancelVisible));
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

        #endregion
        
        #region Constructor
        
        public AddSamplePopupViewModel()
        {
            // Clearing before subscribing keeps handlers from earlier popups off the delegate, so
            // each invoke calls a single EditData.
            if (LoadDataAction != null)
                LoadDataAction = null;

            LoadDataAction += EditData;
            AddCommand = new Command(AddSample);
            CancelCommand = new Command(OnCancelClicked);
            IncrementCommand = new Command(OnIncrement);
            DecrementCommand = new Command(OnDecrement);
            SampleChangedCommand = new Command(SampleChanged);

        }
	  #endregion
        private void EditData(int matrixId, int jobId, int sampleLength,string matrixName)
        {
            MatrixId = matrixId;
            JobId = jobId;
            _customer = SampleData.GetCustomerName(jobId);
            SampleLength = sampleLength;
            _matrixName = matrixName;
            // With 20 or more existing samples the count starts at 0, which AddSample treats as
            // nothing to add; otherwise it starts at 1.
            SampleCount = SampleLength >= 20 ? 0 : 1;
        }
	    
	  #region private methods

        private static void OnCancelClicked(object obj)
        {
            try
            {
                PopupNavigation.Instance.PopAsync();
            }
            catch (Exception e) when (e != null)
            {
                Logger.LogException(ADDSAMPLEPOPUPVIEWMODEL, "OnCancelClicked", e.Message, e, e.StackTrace);
            }
        }

        private void OnIncrement(object obj)
        {
            try
            {
                // Steps up only while the result stays at most 20 minus SampleLength; with 15
                // existing samples, counts 1 through 4 step up, so the highest count is 5.
                if (SampleCount <= 19 - SampleLength)
                    SampleCount = SampleCount + 1;
            }
            catch (Exception e) when (e != null)
            {
                Logger.LogException(ADDSAMPLEPOPUPVIEWMODEL, "OnIncrement", e.Message, e, e.StackTrace);
            }
        }

        private void OnDecrement(object obj)
        {
            try
            {
                // Stops at 1, so the buttons never reach 0; only EditData or an emptied entry in
                // SampleChanged sets 0.
                if (SampleCount > 1)
                    SampleCount = SampleCount - 1;
            }

            catch (Exception e) when (e != null)
            {
                Logger.LogException(ADDSAMPLEPOPUPVIEWMODEL, "OnDecrement", e.Message, e, e.StackTrace);
            }
        }

        private void AddSample(object obj)
        {
            try
            {
                // A count of 0 adds nothing and leaves the popup open.
                if (SampleCount == 0)
                    return;

                if (Savefunction())
                {
                    PopupNavigation.Instance.PopAsync();
                    // Reloads the samples page through its static action so the new samples show
                    // once the popup closes.
                    SelectSamplesPageViewModel.LoadDataAction?.Invoke(MatrixId, _matrixName, JobId);
                    DependencyService.Get<INotification>().Alert(Constants.MSG_RECORDSAVED, TSpan.TLong);
                }
            }
            catch (Exception e) when (e != null)
            {
                Logger.LogException(ADDSAMPLEPOPUPVIEWMODEL, "AddSample", e.Message, e, e.StackTrace);
            }
        }

        /// <summary>
        /// Builds one CoC number from initials, a timestamp and the sequence number with a leading
        /// 0: num 7 ends in "-07" and num 12 in "-012". Savefunction reads the number back by
        /// dropping that first character.
        /// </summary>
        string GenerateCocNo(int num)
        {
            var initials = "";
            // Takes the first character of each space-separated word of the user's full name.
            Name.Split(' ').ToList().ForEach(i => { initials += i[0]; });
            // H, m and s are unpadded, so the timestamp's length varies with the time; samples
            // made in the same second share it and differ only by number.
            var dateTime = DateTime.Now.ToString("ddMMyHms");

            return (initials + "-" + dateTime + "-0" + num).Replace(" ", "");
        }

        private bool Savefunction()
        {
            var cocNo = "";
            int num;

            var lvmSettings = LvmUtil.Setting;
            // With no stored CoC number on the first settings entry, numbering starts at 1.
            // Otherwise the third dash-separated part, such as "05", loses its first character and
            // parses as 5.
            if (lvmSettings[0].LastUpdatedCocNo == null)
                num = 0;
            else
                num = Convert.ToInt32(lvmSettings[0].LastUpdatedCocNo.Split('-')[2].Remove(0, 1));

            // Runs SampleCount times from the stored number: a stored 5 and a count of 2 produce
            // numbers 6 and 7.
            for (var i = num; i < (SampleCount + num); i++)
            {
                cocNo = GenerateCocNo(i + 1);
                SampleData.InsertOrUpdateSample(new Eldavel.Mobile.Shared.Models.LIMS.Sample()
                {
                    MatrixTypeId = MatrixId,
                    PrimaryOrgId = LimsUtil.SelectedClientOrg,
                    SecondaryOrgId = LimsUtil.SelectedLabOrg,
                    CocNo = cocNo,
                    Customer = _customer,
                    JobId = JobId
                }, 0);

            }
            // Only the last generated number is stored, so the next save carries on after it.
            LvmUtil.UpdateApplicationSettingsCocNo(cocNo);
            // Returns true whenever the loop finishes; a thrown exception goes to AddSample's
            // catch and skips the close, reload and alert.
            return true;
        }

        /// <summary>
        /// Validates a typed count: an out-of-range value reverts to the last accepted value held
        /// in _lastSampleCount.
        /// </summary>
        private void SampleChanged(object obj)
        {
            var text = obj?.ToString();

            if (text != "")
            {
                // Accepts 0 through 20 minus the existing count; text that is not a whole number,
                // such as "-" or ".", also reverts.
                if (!int.TryParse(text, out var count) || count > 20 - SampleLength || count < 0)
                {
                    SampleCount = _lastSampleCount;
                }
            }
            else
            {
                // Empty text counts as 0, which AddSample treats as nothing to add.
                SampleCount = 0;
            }

            // Records the current SampleCount as the value a later rejected entry reverts to.
            _lastSampleCount = SampleCount;

        }

        #endregion
    }
}
