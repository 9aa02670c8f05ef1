/*
 * Popup page whose content comes wholly from its compiled XAML; the constructor only loads it.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LIMS.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddSamplePopup : PopupPage
    {
        public AddSamplePopup()
        {
            InitializeComponent();
        }
    }
}
