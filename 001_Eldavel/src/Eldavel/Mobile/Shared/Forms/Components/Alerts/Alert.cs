/*
 * Shows modal alerts through Rg.Plugins.Popup by storing the alert's settings in shared static
 * properties and then pushing a new AlertPopup. The plain, edit and confirmation variants all
 * assign every property before the push, so the values are in place when the popup is built. The
 * state is global, so a later call overwrites the values from an earlier one.
 */
using Eldavel.Mobile.Shared.Forms.Components.Alerts.Views;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;

namespace Eldavel.Mobile.Shared.Forms.Components.Alerts
{
    public static class Alert
    {
        public static string Title { get; set; }

        public static string Message { get; set; }

        public static bool IsConfirmAlert { get; set; }

        public static bool IsEditAlert { get; set; }

        public static string ConfirmText { get; set; }

        public static string NoText { get; set; }

        public static bool IsDismiss { get; set; }

        /// <summary>
        /// Plain alerts shown through the two-argument overload leave this null.
        /// </summary>
        public static Action<object> OnTapAction { get; set; }

        public static async Task ShowAlertAsync(string title, string message)
        {
            await ShowAlertAsync(title, message, "OK", null, true);
        }

        public static async Task ShowAlertAsync(string title, string message, Action<object> action)
        {
            await ShowAlertAsync(title, message, "OK", action, true);
        }

        public static async Task ShowAlertAsync(string title, string message, Action<object> action, bool isDismiss)
        {
            await ShowAlertAsync(title, message, "OK", action, isDismiss);
        }

        public static async Task ShowAlertAsync(string title, string message, string buttonText, Action<object> action, bool isDismiss)
        {
            // Every property is reset here, even ones this variant does not use, so nothing
            // carries over from the previous alert; a plain alert is marked by IsConfirmAlert
            // false and an empty NoText.
            Title = title;
            Message = message;
            IsConfirmAlert = false;
            ConfirmText = buttonText;
            IsEditAlert = false;
            NoText = string.Empty;
            OnTapAction = action;
            IsDismiss = isDismiss;
            await PopupNavigation.Instance.PushAsync(new AlertPopup(), true);
        }

        public static async Task ShowEditAlertAsync(string title, string message, Action<object> action)
        {
            // C# prefers the exact three-parameter overload over one that needs defaults, so this
            // call reaches the five-parameter method and does not call itself.
            await ShowEditAlertAsync(title, message, action, "EDIT", "VIEW");
        }

        /// <summary>
        /// button2 becomes ConfirmText and button1 becomes NoText, so the default EDIT label goes
        /// to the confirm slot. Edit alerts always set IsDismiss to false.
        /// </summary>
        public static async Task ShowEditAlertAsync(string title, string message, Action<object> action, string button2 = "EDIT", string button1 = "VIEW")
        {
            Title = title;
            Message = message;
            IsConfirmAlert = true;
            ConfirmText = button2;
            IsEditAlert = true;
            OnTapAction = action;
            NoText = button1;
            IsDismiss = false;
            await PopupNavigation.Instance.PushAsync(new AlertPopup(), true);
        }

        public static async Task ShowConfirmationAlertAsync(string title, string message, Action<object> action)
        {
            // Confirmations default to IsDismiss false, while plain alerts default to true.
            await ShowConfirmationAlertAsync(title, message, action, false, "YES", "NO");
        }

        public static async Task ShowConfirmationAlertAsync(string title, string message, Action<object> action, bool isDismiss)
        {
            await ShowConfirmationAlertAsync(title, message, action, isDismiss, "YES", "NO");
        }

        public static async Task ShowConfirmationAlertAsync(string title, string message, Action<object> action, bool isDismiss, string ButtonText1, string ButtonText2)
        {
            Title = title;
            Message = message;
            IsConfirmAlert = true;
            ConfirmText = ButtonText1;
            IsEditAlert = false;
            OnTapAction = action;
            NoText = ButtonText2;
            IsDismiss = isDismiss;
            await PopupNavigation.Instance.PushAsync(new AlertPopup(), true);
        }
    }
}
