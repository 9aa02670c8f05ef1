/*
 * Builds the page from its compiled XAML markup, logging any loading exception instead of
 * rethrowing it.
 */
using System;
using Eldavel.Mobile.Shared.Logging;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LIMS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyncPage : ContentPage
    {
        public SyncPage()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception e)
            {
                // The constructor still returns after a failure, so the page may be shown partly
                // loaded.
                Logger.LogException("SyncPage", "SyncPage", e.Message, e, e.StackTrace);
            }
        }
    }
}
