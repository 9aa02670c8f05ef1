// Stand-in for the page lifecycle that Xamarin.Forms.Platform.Android's renderers send: when the application's
// MainPage changes, a NavigationPage pushes/pops, a FlyoutPage's Detail/Flyout changes or a TabbedPage switches,
// the pages that became visible get Appearing and those that went away get Disappearing. Like a renderer, it acts
// on the main loop after the change (one coalesced pass), not inside the call that made it.
// Visible pages: MainPage, and inside it a NavigationPage's CurrentPage, a FlyoutPage's Flyout and Detail (Forms
// does not forward to them), a MultiPage's CurrentPage. Popups are sent their own by the popup stand-in.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;

namespace Xamarin.Forms.Platform.Android
{
    public static class PageLifecycle
    {
        private static readonly object Gate = new object();
        private static Application s_application;
        private static List<Page> s_visible = new List<Page>();
        private static readonly HashSet<Element> s_hooked = new HashSet<Element>();
        private static int s_queued;

        /// <summary>The pages last sent Appearing (outermost first), as of the last pass.</summary>
        public static IReadOnlyList<Page> VisiblePages
        {
            get
            {
                lock (Gate)
                {
                    return s_visible.ToArray();
                }
            }
        }

        /// <summary>Follows this application's pages from now on (LoadApplication calls it) and queues a pass.</summary>
        public static void Attach(Application application)
        {
            lock (Gate)
            {
                if (s_application != null)
                {
                    s_application.PropertyChanged -= OnPropertyChanged;
                }
                s_application = application;
                application.PropertyChanged += OnPropertyChanged;
            }
            Refresh();
        }

        /// <summary>Queues a pass on the main loop (safe from any thread; several requests make one pass).</summary>
        public static void Refresh()
        {
            if (Interlocked.Exchange(ref s_queued, 1) == 1)
            {
                return;
            }
            var loop = MainLoop.Current ?? throw new InvalidOperationException("No main loop: call Forms.Init first.");
            loop.Post(Reconcile);
        }

        private static void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "MainPage":
                case "CurrentPage":
                case "Detail":
                case "Flyout":
                case "Master":
                    Refresh();
                    break;
            }
        }

        private static void Reconcile()
        {
            Interlocked.Exchange(ref s_queued, 0);
            List<Page> gone;
            List<Page> came;
            lock (Gate)
            {
                var now = new List<Page>();
                Collect(s_application?.MainPage, now);
                gone = s_visible.Where(p => !now.Contains(p)).Reverse().ToList();
                came = now.Where(p => !s_visible.Contains(p)).ToList();
                s_visible = now;
                Rehook(now);
            }
            foreach (var page in gone)
            {
                ((IPageController)page).SendDisappearing();
            }
            foreach (var page in came)
            {
                ((IPageController)page).SendAppearing();
            }
        }

        private static void Collect(Page page, List<Page> into)
        {
            if (page == null || into.Contains(page))
            {
                return;
            }
            into.Add(page);
            switch (page)
            {
                case FlyoutPage flyoutPage:
                    Collect(flyoutPage.Flyout, into);
                    Collect(flyoutPage.Detail, into);
                    break;
                case NavigationPage navigationPage:
                    Collect(navigationPage.CurrentPage, into);
                    break;
                case IPageContainer<Page> container:
                    Collect(container.CurrentPage, into);
                    break;
            }
        }

        // Listen to the containers that are on screen; a hidden container's changes show once it is visible again.
        private static void Rehook(List<Page> visible)
        {
            var containers = new HashSet<Element>(visible.Where(p => p is FlyoutPage || p is IPageContainer<Page>));
            foreach (var old in s_hooked.Where(e => !containers.Contains(e)).ToList())
            {
                old.PropertyChanged -= OnPropertyChanged;
                s_hooked.Remove(old);
            }
            foreach (var container in containers)
            {
                if (s_hooked.Add(container))
                {
                    container.PropertyChanged += OnPropertyChanged;
                }
            }
        }
    }
}
