using LIMS.CustomClasses;
using LIMS.ViewModels;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
namespace LIMS.Views
{ /*<summary>
  * SampleDetailsPage - This class is responsible for the sample details page, where the user can view the sample details
 </summary>*/
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SampleDetailsPage : ContentPage
    {
        public SampleDetailsPage()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            MainMasterDetailPage.PopPageAction?.Invoke();
            // Convert.ToInt32 gives 0 for null label text but throws on empty or non-numeric text.
            SelectSamplesPageViewModel.LoadDataAction?.Invoke(Convert.ToInt32(matrxId.Text), matrixName.Text, Convert.ToInt32(jobId.Text));
            // Returning true cancels the default back navigation, so the page closes only through
            // PopPageAction.
            return (true);
        }
    }
}
