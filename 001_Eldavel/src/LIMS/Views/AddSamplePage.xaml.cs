using LIMS.Interfaces;
using LIMS.Models;
using LIMS.Services;
using LIMS.Utilities;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Eldavel.Mobile.Shared.Logging;

namespace LIMS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AddSamplePage : ContentPage
	{
        /// <summary>
        /// Builds the sample entry screen.
        /// </summary>
        public AddSamplePage()
        {
            try
            {
                // A XAML load failure is logged instead of thrown, so the page can still open with
                // its controls missing.
                InitializeComponent();
            }
            catch (Exception ex)
            {
                Logger.LogException("AddSamplePage", "AddSamplePage", ex.Message, ex, ex.StackTrace);
            }
        }
	}
}
