using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Eldavel.Mobile.Shared.Forms.ViewModels
{
    /// <summary>
    /// Header and source of the web view screen. The three-dot menu shows or hides the Exit
    /// control; a tap anywhere else on the screen hides it.
    /// </summary>
    public class WebViewPageViewModel : BaseViewModel
    {
        #region Declarations
        private string _title;
        private string _webSource;
        private bool _isExitVisible;
        #endregion

        #region Properties
        /// <summary>
        /// Set by the screen that opens the web view; called with true when the user leaves it
        /// through Exit.
        /// </summary>
        public static Action<bool> ExitAction { get; set; }

        public string Title
        {
            get { return _title; }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    OnPropertyChanged(nameof(Title));
                }
            }
        }

        public string WebSource
        {
            get { return _webSource; }
            set
            {
                if (_webSource != value)
                {
                    _webSource = value;
                    OnPropertyChanged(nameof(WebSource));
                }
            }
        }

        public bool IsExitVisible
        {
            get { return _isExitVisible; }
            set
            {
                if (_isExitVisible != value)
                {
                    _isExitVisible = value;
                    OnPropertyChanged(nameof(IsExitVisible));
                }
            }
        }

        public ICommand MenuCommand { get; set; }

        public ICommand MainGridCommand { get; set; }
        #endregion

        #region Constructor
        public WebViewPageViewModel()
        {
            MenuCommand = new Command(() => IsExitVisible = !IsExitVisible);
            MainGridCommand = new Command(() => IsExitVisible = false);
        }
        #endregion
    }
}
