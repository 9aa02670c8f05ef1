/*
 * Shows the buildings stored in local history as a list of "site, building" rows, and lets the
 * user open one, add a new one, or go back. The constructor wires up the three commands, registers
 * this instance's LoadData as the only handler of the static LoadDataAction, and loads the list
 * straight away. Other screens invoke that static action to refresh this list when they close, so
 * the most recently built instance is the one that reloads. All navigation goes through
 * MainMasterDetailPage's static push and pop actions, and the target screen's static load action
 * is called right after.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Eldavel.Mobile.Shared.Data.LIMS;
using Eldavel.Mobile.Shared.Forms.Interfaces;
using Eldavel.Mobile.Shared.Forms.ViewModels;
using Eldavel.Mobile.Shared.Logging;
using Eldavel.Mobile.Shared.Models.LIMS;
using LIMS.Views;
using Xamarin.Forms;

namespace LIMS.ViewModels
{
    /// <summary>
    /// AddJobPageViewModel class
    /// </summary>
    public class AddJobPageViewModel : BaseViewModel
    {
        #region Private Constants
        // Class name
        private const string ADDJOBVIEWMODEL = "AddJobPageViewModel";
        #endregion

        #region Private class level variables.
        /// <summary>
        /// LoadData always sets these two flags as a pair, one true and the other false, so the
        /// page shows either the list or the empty-history message.
        /// </summary>
        private bool _isNoDataVisible;
        private bool _isDataVisible;
        private string _noHistory;
        /// <summary>
        /// LoadData replaces this collection instead of editing it, so each refresh raises a change
        /// notification for SampleList.
        /// </summary>
        private ObservableCollection<BuildingSite> _sampleList;
        #endregion

        #region Public variable
        public bool IsNoDataVisible
        {
            get { return _isNoDataVisible; }
            set
            {
                if (_isNoDataVisible != value)
                {
                    _isNoDataVisible = value;
                    OnPropertyChanged("IsNoDataVisible");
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
                    OnPropertyChanged("IsDataVisible");
                }
            }
        }
        public ObservableCollection<BuildingSite> SampleList
        {
            get { return _sampleList; }
            set
            {
                if (_sampleList != value)
                {
                    _sampleList = value;
                    OnPropertyChanged("SampleList");
                }
            }
        }
        public string NoHistory
        {
            get { return _noHistory; }
            set
            {
                if (_noHistory != value)
                {
                    _noHistory = value;
                    OnPropertyChanged("NoHistory");
                }
            }
        }
       
        public ICommand AddCommand { get; set; }

        public ICommand GridCommand { get; set; }

        public ICommand BackCommand { get; set; }
        #endregion

        #region Action Items
        /// <summary>
        /// This is static, so other view models can ask this page to reload without holding a
        /// reference to it. The constructor keeps it pointing only at the newest instance's
        /// LoadData.
        /// </summary>
        public static Action LoadDataAction { get; set; }
        #endregion

        #region Public Properties
        /// <summary>
        /// This is set from the tapped row in SelectBuildingClick, just before navigating to the
        /// job details.
        /// </summary>
        public Building SelectedBuilding { get; set; }
        #endregion

        public AddJobPageViewModel()
        {
            try
            {
                
                this.AddCommand = new Command(this.OnAddBuilding);
                this.GridCommand = new Command(this.SelectBuildingClick);
                this.BackCommand = new Command(this.Back_Click);
                // The old handler is cleared before the += below, so exactly one handler stays
                // attached and a page that has been left is never reloaded.
                if (LoadDataAction != null)
                {
                    LoadDataAction = null;
                }
                LoadDataAction += this.LoadData;
                LoadData();
            }
            catch (Exception exception) when (exception != null)
            {
                // A failure during construction is logged and swallowed, so the view model still
                // exists with whatever state was set before the exception.
                Logger.LogException(ADDJOBVIEWMODEL, ADDJOBVIEWMODEL, exception.Message, exception, exception.StackTrace);
            }
        }

        /// <summary>
        /// This is used to bind data.
        /// </summary>
        private void LoadData()
        {
            var samplehistory = SampleData.GetBuildingsByHistory();
            SampleList = new ObservableCollection<BuildingSite>(samplehistory);
            // The projection changes each item in place and then copies the results into a new
            // collection. For example, site "North" with building "Block A" becomes "North, Block
            // A".
            SampleList = new ObservableCollection<BuildingSite>(SampleList.Select(x =>
            {
                x.BuildingName = x.SiteName + ", " + x.BuildingName;
                return x;
            }).ToList());

            // An empty history hides the list and shows the fixed "No History." text instead.
            if (SampleList.Count != 0)
            {
                IsNoDataVisible = false;
                IsDataVisible = true;
            }
            else
            {
                NoHistory = "No History.";
                IsDataVisible = false;
                IsNoDataVisible = true;
            }
        }

        /// <summary>
        /// This method is used to register the navigation to page and call the load data action of JobDetailsPage.
        /// </summary>
        /// <param name="obj"></param>
        private void SelectBuildingClick(object obj)
        {
            try
            {
                // The command parameter is the tapped row's Grid. If it is null, or its binding
                // context is not a Building, reading BuildingId throws, and the catch logs the
                // error without navigating.
                SelectedBuilding = (obj as Grid).BindingContext as Building;
                var buildingId = SelectedBuilding.BuildingId;
                // The details page is pushed first, and then its static load action receives the
                // building id.
                MainMasterDetailPage.PushPageAction?.Invoke(new JobDetailsPage());
                JobDetailsPageViewModel.LoadDataAction?.Invoke(buildingId);
            }
            catch (Exception exception) when (exception != null)
            {
                Logger.LogException(ADDJOBVIEWMODEL, "RedirectToJobDetailsPage", exception.Message, exception, exception.StackTrace);
            }
        }

        /// <summary>
        /// This method is used to register the navigation to page and call the load data action of SamplesPage.
        /// </summary>
        /// <param name="obj"></param>
        private void Back_Click(object obj)
        {
            try
            {
                // This call has no null check. If no pop handler is registered it throws, the
                // catch logs it, and the Samples page is not reloaded.
                MainMasterDetailPage.PopPageAction.Invoke();
                SamplesPageViewModel.LoadDataAction?.Invoke();
            }
            catch (Exception exception) when (exception != null)
            {
                Logger.LogException(ADDJOBVIEWMODEL, "Back", exception.Message, exception, exception.StackTrace);
            }
        }

        /// <summary>
        /// This method is used to register the navigation to page on AddNewBuildingPage.
        /// </summary>
        /// <param name="obj"></param>
        private void OnAddBuilding(object obj)
        {

            try
            {
                // This screen does not reload here. AddNewBuildingPageViewModel invokes this
                // class's LoadDataAction when it saves or cancels.
                MainMasterDetailPage.PushPageAction?.Invoke(new AddNewBuildingPage());
            }
            catch (Exception exception) when (exception != null)
            {
                Logger.LogException(ADDJOBVIEWMODEL, "OnAddBuilding", exception.Message, exception, exception.StackTrace);
            }
        }
    }
}
