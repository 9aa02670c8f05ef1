/*
 * Popup page whose layout and content come entirely from its compiled XAML markup.
 */
using LIMS.ViewModels.Popups;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LIMS.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AssetTypePopup : PopupPage
    {
        public AssetTypePopup()
        {
            // Builds the XAML-declared content; named elements stay unset until this call returns.
            InitializeComponent();
        }
    }
}
