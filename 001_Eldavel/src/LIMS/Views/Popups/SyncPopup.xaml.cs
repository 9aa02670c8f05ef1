/*
 * A popup page whose content comes entirely from its compiled XAML markup.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace LIMS.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyncPopup : PopupPage
    {
        public SyncPopup()
        {
            // Builds the controls declared in the XAML; they are null before this runs.
            InitializeComponent();
        }
    }
}
