/*
 * Code-behind for a page whose tap handler pops the page through a shared static action and then
 * reloads sample data through another; either call is skipped when its action is unset.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace LIMS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddJobPage : ContentPage
    {
        public AddJobPage()
        {
            InitializeComponent();
        }

        public void OnTapGestureRecognizerTapped(object sender, EventArgs args)
        {
            MainMasterDetailPage.PopPageAction?.Invoke();
            ViewModels.SamplesPageViewModel.LoadDataAction?.Invoke();
        }

        protected override bool OnBackButtonPressed()
        {
            // Keeps the default back-button handling unchanged.
            return base.OnBackButtonPressed();
        }

    }
}
