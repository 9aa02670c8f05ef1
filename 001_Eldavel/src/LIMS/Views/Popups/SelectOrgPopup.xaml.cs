/*
 * Popup page that loads its XAML layout on construction and logs, rather than rethrows, any
 * exception raised while loading it.
 */
using Eldavel.Mobile.Shared.Logging;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LIMS.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectOrgPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        public SelectOrgPopup()
        {
            try
            {
                // A failure here is only logged, so the constructor still returns a popup whose
                // controls may be left unset.
                InitializeComponent();
            }
            catch (Exception ex)
            {
                Logger.LogException("SelectClientPopup", "SelectClientPopup", ex.Message, ex, ex.StackTrace);
            }
        }
    }
}
