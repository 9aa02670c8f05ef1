/*
 * Backs an alert popup: text and button visibility come from Alert, Yes and No hand true or false
 * to the stored callback, and Cancel only closes. Every property is get-only, so the popup never
 * changes after it is built.
 */
using System.Windows.Input;
using Eldavel.Mobile.Shared.Forms.Components.Alerts;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Eldavel.Mobile.Shared.Forms.ViewModels
{
    /// <summary>
    /// Copies Alert's statics when the popup is made, since a later alert overwrites them. The
    /// popup closes before the callback runs, because the callback may replace the page.
    /// </summary>
    public class AlertPopupViewModel : BaseViewModel
    {
        /// <summary>
        /// Receives the answer as a boxed bool, so the callback must cast it.
        /// </summary>
        private readonly System.Action<object> _onTapAction;

        public bool IsDismiss { get; }
        public string HeadingText { get; }
        public string AlertText { get; }
        public string ConfirmText { get; }
        public string NoText { get; }
        public bool IsNoVisible { get; }
        public bool IsCancelVisible { get; }

        public ICommand YesCommand { get; }
        public ICommand NoCommand { get; }
        public ICommand CancelCommand { get; }

        public AlertPopupViewModel()
        {
            IsDismiss = Alert.IsDismiss;
            HeadingText = Alert.Title;
            AlertText = Alert.Message;
            ConfirmText = Alert.ConfirmText;
            NoText = Alert.NoText;
            // The No button shows only for confirm alerts.
            IsNoVisible = Alert.IsConfirmAlert;
            // The Cancel button shows only for edit alerts.
            IsCancelVisible = Alert.IsEditAlert;
            _onTapAction = Alert.OnTapAction;

            YesCommand = new Command(() => Close(true));
            NoCommand = new Command(() => Close(false));
            // Cancel closes the popup without calling the callback at all.
            CancelCommand = new Command(async () => await PopupNavigation.Instance.PopAsync());
        }

        private async void Close(bool answer)
        {
            await PopupNavigation.Instance.PopAsync();
            // With no callback set, Yes and No just close the popup.
            _onTapAction?.Invoke(answer);
        }
    }
}
