using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Eldavel.Mobile.Shared.Data.LIMS;
using Eldavel.Mobile.Shared.Models.LIMS;
using LIMS.ViewModels;

namespace LIMS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JobDetailsPage : ContentPage
    {
        public JobDetailsPage()
        {
            InitializeComponent();          
        }

        protected override bool OnBackButtonPressed()
        {
            // buildingId is a hidden entry; empty text makes Convert.ToInt32 throw.
            var Job = SampleData.GetJobByBuildingId(Convert.ToInt32(buildingId.Text));
            int referencedJobId = SampleData.JobRefCheck(jobRef.Text);
            // A nonzero referencedJobId that differs from this building's job, or any match when
            // the building has no job, means the reference belongs to another job, so the page
            // closes without saving. It is closed here, so the back press is reported as handled.
            if (referencedJobId != 0 && (Job?.JobId != referencedJobId || Job == null))
            {
                MainMasterDetailPage.PopPageAction?.Invoke();
                AddJobPageViewModel.LoadDataAction?.Invoke();
                return true;
            }
            else if(jobRef.Text != null && jobRef.Text != "")
            {
                Insert(jobRef.Text, Convert.ToInt32(buildingId.Text));
            }
            return base.OnBackButtonPressed();
        }

        private int Insert(string JobRef, int BuildingId)
        {
            return SampleData.InsertOrUpdateJob(new Job()
            {
                JobRef = JobRef,
                BuildingId = BuildingId,
                UpdatedDateTime =DateTime.UtcNow,
                IsSaved = isSaved.Text == "False" ? 1 : 0
             
            });
        }
    }
}
