using System;
using Xamarin.Forms;

namespace Eldavel.Mobile.Shared.Forms.CustomClasses
{
    /// <summary>
    /// Web view whose page script talks to the app. The platform renderer loads Source, passes each
    /// script message to InvokeAction, keeps CanGoBack up to date and goes back on GoBackRequested.
    /// </summary>
    public class CustomHybridWebView : View
    {
        private Action<string> _action;

        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(string), typeof(CustomHybridWebView), default(string));

        public string Source
        {
            get { return (string)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public static readonly BindableProperty CanGoBackProperty = BindableProperty.Create(nameof(CanGoBack), typeof(bool), typeof(CustomHybridWebView), false);

        public bool CanGoBack
        {
            get { return (bool)GetValue(CanGoBackProperty); }
            set { SetValue(CanGoBackProperty, value); }
        }

        public event EventHandler GoBackRequested;

        /// <summary>
        /// Only the last registered callback receives the messages.
        /// </summary>
        public void RegisterAction(Action<string> callback)
        {
            _action = callback;
        }

        public void InvokeAction(string data)
        {
            if (_action == null || data == null)
                return;

            _action.Invoke(data);
        }

        /// <summary>
        /// Returns false when the page has no history left, so the caller can leave the screen
        /// instead.
        /// </summary>
        public bool GoBack()
        {
            if (!CanGoBack)
                return false;

            GoBackRequested?.Invoke(this, EventArgs.Empty);
            return true;
        }
    }
}
