// Stand-in for Rg.Plugins.Popup (not served by any registry): only the members this app calls.
// Popup.Init, PopupPage with its bindable CloseWhenBackgroundIsClicked and Animation, ScaleAnimation,
// MoveAnimationOptions and PopupNavigation.Instance (push/pop on the Forms main thread, Appearing/Disappearing).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Both arguments are ignored and only the flag is set, whereas the library's Init also
        /// sets up its Android popup hosting.
        /// </summary>
        public static void Init(global::Android.App.Activity activity, global::Android.OS.Bundle bundle)
        {
            IsInitialized = true;
        }
    }
}

namespace Rg.Plugins.Popup.Enums
{
    public enum MoveAnimationOptions
    {
        Center,
        Left,
        Right,
        Top,
        Bottom,
    }
}

namespace Rg.Plugins.Popup.Contracts
{
    /// <summary>How a popup enters and leaves; the headless phone shows no motion, so only the settings are kept.</summary>
    public interface IPopupAnimation
    {
        void Preparing(View content, PopupPage page);

        void Disposing(View content, PopupPage page);

        Task Appearing(View content, PopupPage page);

        Task Disappearing(View content, PopupPage page);
    }

    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);

        Task PopAllAsync(bool animate = true);

        Task RemovePageAsync(PopupPage page, bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Animations
{
    public class ScaleAnimation : IPopupAnimation
    {
        public MoveAnimationOptions PositionIn { get; set; } = MoveAnimationOptions.Center;
        public MoveAnimationOptions PositionOut { get; set; } = MoveAnimationOptions.Center;
        public double ScaleIn { get; set; } = 0.8;
        public double ScaleOut { get; set; } = 0.8;
        public uint DurationIn { get; set; } = 200;
        public uint DurationOut { get; set; } = 200;
        public Easing EasingIn { get; set; } = Easing.SinOut;
        public Easing EasingOut { get; set; } = Easing.SinIn;

        public void Preparing(View content, PopupPage page)
        {
        }

        public void Disposing(View content, PopupPage page)
        {
        }

        /// <summary>
        /// Completes at once and does nothing, so awaiting a push or pop never waits for an
        /// animation; the library's ScaleAnimation scales and moves the content over DurationIn and
        /// DurationOut with the given easings.
        /// </summary>
        public Task Appearing(View content, PopupPage page) => Task.CompletedTask;

        public Task Disappearing(View content, PopupPage page) => Task.CompletedTask;
    }
}

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty =
            BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        public static readonly BindableProperty AnimationProperty =
            BindableProperty.Create(nameof(Animation), typeof(IPopupAnimation), typeof(PopupPage), null);

        public PopupPage()
        {
            Animation = new Animations.ScaleAnimation();
        }

        public bool CloseWhenBackgroundIsClicked
        {
            get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty);
            set => SetValue(CloseWhenBackgroundIsClickedProperty, value);
        }

        public IPopupAnimation Animation
        {
            get => (IPopupAnimation)GetValue(AnimationProperty);
            set => SetValue(AnimationProperty, value);
        }

        /// <summary>Raised when the user taps outside the popup's content; the popup closes if CloseWhenBackgroundIsClicked.</summary>
        public event EventHandler BackgroundClicked;

        /// <summary>The host calls this for a tap on the dimmed background.</summary>
        public async Task SendBackgroundClick()
        {
            BackgroundClicked?.Invoke(this, EventArgs.Empty);
            if (OnBackgroundClicked() && CloseWhenBackgroundIsClicked)
            {
                await Services.PopupNavigation.Instance.RemovePageAsync(this);
            }
        }

        protected virtual bool OnBackgroundClicked() => true;
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        private static IPopupNavigation s_instance;

        public static IPopupNavigation Instance
        {
            get => s_instance ?? (s_instance = new PopupNavigationImpl());
            set => s_instance = value;
        }
    }

    /// <summary>
    /// The popup stack. Every change runs on the Forms main thread (marshalled there when called from another
    /// thread); the returned task completes when it has been done.
    /// </summary>
    internal sealed class PopupNavigationImpl : IPopupNavigation
    {
        private readonly List<PopupPage> _stack = new List<PopupPage>();
        private readonly object _gate = new object();

        public IReadOnlyList<PopupPage> PopupStack
        {
            get
            {
                lock (_gate)
                {
                    return _stack.ToArray();
                }
            }
        }

        /// <summary>
        /// The animate flag is ignored here and in the other stack methods; in the library, passing
        /// false skips the page's Animation.
        /// </summary>
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
            {
                throw new ArgumentNullException(nameof(page));
            }
            return OnMainThread(() =>
            {
                lock (_gate)
                {
                    if (_stack.Contains(page))
                    {
                        throw new InvalidOperationException("The page has been pushed already. Pop or remove the page before to push it again");
                    }
                    _stack.Add(page);
                }
                // Parented to the application so {StaticResource} and {DynamicResource} resolve as on a phone.
                page.Parent = Application.Current;
                ((IPageController)page).SendAppearing();
            });
        }

        public Task PopAsync(bool animate = true)
        {
            return OnMainThread(() =>
            {
                PopupPage top;
                lock (_gate)
                {
                    if (_stack.Count == 0)
                    {
                        throw new IndexOutOfRangeException("No Page in PopupStack");
                    }
                    top = _stack[_stack.Count - 1];
                }
                Remove(top);
            });
        }

        public Task PopAllAsync(bool animate = true)
        {
            return OnMainThread(() =>
            {
                PopupPage[] pages;
                lock (_gate)
                {
                    if (_stack.Count == 0)
                    {
                        throw new IndexOutOfRangeException("No Page in PopupStack");
                    }
                    pages = _stack.ToArray();
                }
                for (var i = pages.Length - 1; i >= 0; i--)
                {
                    Remove(pages[i]);
                }
            });
        }

        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
            {
                throw new ArgumentNullException(nameof(page));
            }
            return OnMainThread(() =>
            {
                lock (_gate)
                {
                    if (!_stack.Contains(page))
                    {
                        throw new InvalidOperationException("The page has not been pushed yet or has been removed already");
                    }
                }
                Remove(page);
            });
        }

        private void Remove(PopupPage page)
        {
            lock (_gate)
            {
                if (!_stack.Remove(page))
                {
                    return;
                }
            }
            ((IPageController)page).SendDisappearing();
            page.Parent = null;
        }

        private static Task OnMainThread(Action action)
        {
            if (!Device.IsInvokeRequired)
            {
                try
                {
                    action();
                    return Task.CompletedTask;
                }
                catch (Exception ex)
                {
                    return Task.FromException(ex);
                }
            }
            var tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    action();
                    tcs.SetResult(true);
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            });
            return tcs.Task;
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class PopupNavigationExtensions
    {
        public static Task PushPopupAsync(this INavigation navigation, PopupPage page, bool animate = true) =>
            Services.PopupNavigation.Instance.PushAsync(page, animate);

        public static Task PopPopupAsync(this INavigation navigation, bool animate = true) =>
            Services.PopupNavigation.Instance.PopAsync(animate);

        public static Task PopAllPopupAsync(this INavigation navigation, bool animate = true) =>
            Services.PopupNavigation.Instance.PopAllAsync(animate);
    }
}
