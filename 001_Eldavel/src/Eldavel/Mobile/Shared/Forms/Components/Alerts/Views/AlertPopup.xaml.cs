/*
 * Popup page whose content is defined in compiled XAML; the constructor only loads that markup.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace Eldavel.Mobile.Shared.Forms.Components.Alerts.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlertPopup : PopupPage
    {
        public AlertPopup()
        {
            // Builds the page from its XAML; without this call the popup would show nothing.
            InitializeComponent();
        }
    }
}
