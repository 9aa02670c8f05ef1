/*
 * Page whose constructor builds its XAML UI and whose OnAppearing runs a static view-model load
 * callback; exceptions from both are logged, not rethrown.
 */
using LIMS.ViewModels;
using Eldavel.Mobile.Shared.Logging;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LIMS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SamplesPage : ContentPage
    {
        /// <summary>
        /// If initialization fails, the error is logged and the page is still created, possibly
        /// without its controls.
        /// </summary>
        public SamplesPage()
        {
            try
            {
                 InitializeComponent();
                
            }
            catch (Exception ex) when (ex != null)
            {
                Logger.LogException(nameof(SamplesPage), nameof(SamplesPage), ex.Message, ex, ex.StackTrace);
            }

        }

        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                // Static callback; nothing runs while it is unset.
                SamplesPageViewModel.LoadDataAction?.Invoke();
            }
            catch (Exception ex) when (ex != null)
            {
                Logger.LogException(nameof(SamplesPage), nameof(OnAppearing), ex.Message, ex, ex.StackTrace);
            }

        }

        #region Override Methods
        /// <summary>
        /// Returning true consumes the back press, so the back button does not leave this page.
        /// </summary>
        protected override bool OnBackButtonPressed() => true;
        #endregion

    }
}
