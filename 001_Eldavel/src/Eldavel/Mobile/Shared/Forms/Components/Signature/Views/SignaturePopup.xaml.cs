/*
 * A popup page for Rg.Plugins.Popup whose layout is declared in XAML compiled at build time, with
 * no code-behind logic.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;

namespace Eldavel.Mobile.Shared.Forms.Components.Signature.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignaturePopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        public SignaturePopup()
        {
            // Builds the controls declared in the paired XAML.
            InitializeComponent();
        }
    }
}
