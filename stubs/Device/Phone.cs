// The console phone that stands in for the Android device. It does Android's part for the LIMS head: keeps the
// app's files in a data folder of its own, fixes the culture (en-GB), runs the UI thread (the stand-in MainLoop),
// creates MainActivity and calls OnCreate. Then it acts as the user: prints the screen as text (ScreenReader) and
// carries out taps, typing, picks, the hardware back button and the flyout menu on the live Xamarin.Forms tree.
// Program.cs drives it from standard input; the tests use it in-process.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Runtime;
using Eldavel.Mobile.Shared.Sync;
using LIMS.Droid;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SignaturePad.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace LIMS.Device
{
    /// <summary>
    /// The stand-in phone running LIMS. <see cref="Start"/> boots it (one data folder per process); every other
    /// member may be called from any thread: the phone has its own UI thread, which runs the app's main loop all the
    /// time, and the calls are carried out there.
    /// </summary>
    public sealed class Phone : IDisposable
    {
        /// <summary>After an action the phone runs the loop until nothing has run for this long...</summary>
        public static TimeSpan SettleQuiet { get; set; } = TimeSpan.FromMilliseconds(300);

        /// <summary>...or at most this long.</summary>
        public static TimeSpan SettleTimeout { get; set; } = TimeSpan.FromSeconds(10);

        /// <summary>How long "wait" lets background work (a sync, a spinner) run at most.</summary>
        public static TimeSpan WaitTimeout { get; set; } = TimeSpan.FromSeconds(30);

        /// <summary>How long a call waits for the phone's UI thread to answer before it gives up.</summary>
        public static TimeSpan CallTimeout { get; set; } = TimeSpan.FromMinutes(2);

        public const string Help =
            "commands: tap N | type N <text> (types, then the keyboard's Done) | write N <text> (types, keyboard stays) | " +
            "done (keyboard's Done) | pick N <item number> | sign N | back | menu | outside | wait | screen | " +
            "network wifi|none|auto | open | quit";

        private static readonly object StartGate = new object();
        private static readonly BindablePropertyKey IsFocusedKey = VisualElement.IsFocusedPropertyKey;
        private static string s_dataDir;
        private static Phone s_current;

        private readonly ConcurrentQueue<Action> _requests = new ConcurrentQueue<Action>();
        private CancellationTokenSource _stop = new CancellationTokenSource();
        private readonly object _logGate = new object();
        private readonly List<string> _unseen = new List<string>();
        private readonly List<string> _log = new List<string>();
        private readonly List<Exception> _errors = new List<Exception>();
        private readonly ConditionalWeakTable<VisualElement, object> _hooked = new ConditionalWeakTable<VisualElement, object>();
        private readonly ConditionalWeakTable<FlyoutPage, object> _hookedFlyouts = new ConditionalWeakTable<FlyoutPage, object>();
        private readonly List<string> _messages = new List<string>();
        private Thread _thread;
        private MainLoop _loop;
        private MainActivity _activity;
        private ScreenSnapshot _last;
        private VisualElement _focused;
        private bool _keyboardOpen;
        private volatile bool _running;

        /// <summary>A phone that is switched off; <see cref="Start"/> boots it.</summary>
        public Phone()
        {
        }

        /// <summary>The running phone, or null.</summary>
        public static Phone Current => Volatile.Read(ref s_current);

        /// <summary>The phone's data folder (its home folder); null before Start.</summary>
        public string DataDir { get; private set; }

        /// <summary>Where the app keeps its files: Environment.SpecialFolder.MyDocuments ($HOME/Documents).</summary>
        public string DocumentsDir => Path.Combine(DataDir, "Documents");

        /// <summary>The activity the phone created (the app as Android sees it).</summary>
        public MainActivity Activity => _activity;

        /// <summary>The Forms application the activity loaded.</summary>
        public Xamarin.Forms.Application App => _activity?.LoadedApplication;

        public bool IsRunning => _running;

        /// <summary>True when the back button has closed the app (the phone shows its home screen).</summary>
        public bool AppClosed => _activity == null || _activity.IsFinishing;

        /// <summary>Raised on the phone's UI thread for each exception that reached the main loop unhandled.</summary>
        public event Action<Exception> AppError;

        /// <summary>
        /// Boots this phone with LIMS and returns it (<c>new Phone().Start(dir)</c>): makes <paramref name="dataDir"/>
        /// the phone's home (the app's files go to its Documents folder), fixes the culture to en-GB, starts the UI
        /// thread with a fresh main loop, creates MainActivity, calls OnCreate and runs the loop until it is quiet
        /// (at most 15 s). Another phone already running is stopped first
        /// (a restart: new loop, new activity, new App; the app's static singletons stay); a stopped phone may be
        /// started again. The app caches its database path once per process, so every Start in a process must use
        /// the same folder.
        /// </summary>
        public Phone Start(string dataDir)
        {
            if (string.IsNullOrWhiteSpace(dataDir))
            {
                throw new ArgumentException("A data folder is needed.", nameof(dataDir));
            }
            var full = Path.GetFullPath(dataDir).TrimEnd(Path.DirectorySeparatorChar);
            lock (StartGate)
            {
                if (s_dataDir != null && !string.Equals(s_dataDir, full, StringComparison.Ordinal))
                {
                    throw new InvalidOperationException(
                        $"This process's phone already uses the data folder {s_dataDir}; the app caches its database path once per process, so {full} cannot be used here.");
                }
                if (_running)
                {
                    throw new InvalidOperationException("This phone is already running.");
                }
                Current?.Stop();
                PrepareHome(full);
                s_dataDir = full;
                FixCulture();
                DataDir = full;
                Boot();
                Volatile.Write(ref s_current, this);
                return this;
            }
        }

        // .NET on Linux answers MyDocuments with $XDG_DOCUMENTS_DIR from $XDG_CONFIG_HOME/user-dirs.dirs, else
        // $HOME/Documents, and with "" when that folder does not exist.
        private static void PrepareHome(string dataDir)
        {
            Directory.CreateDirectory(dataDir);
            var documents = Path.Combine(dataDir, "Documents");
            Directory.CreateDirectory(documents);
            Environment.SetEnvironmentVariable("HOME", dataDir);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(dataDir, ".config"));
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", null);
            var actual = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            if (!string.Equals(actual?.TrimEnd(Path.DirectorySeparatorChar), documents, StringComparison.Ordinal))
            {
                throw new InvalidOperationException($"The app's documents folder should be {documents}, but .NET gives '{actual}'.");
            }
        }

        private static void FixCulture()
        {
            var culture = CultureInfo.GetCultureInfo("en-GB");
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            CultureInfo.CurrentCulture = culture;
            CultureInfo.CurrentUICulture = culture;
        }

        private void Boot()
        {
            var ready = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            _stop = new CancellationTokenSource();
            while (_requests.TryDequeue(out _))
            {
            }
            lock (_logGate)
            {
                _unseen.Clear();
                _log.Clear();
                _errors.Clear();
            }
            _messages.Clear();
            _thread = new Thread(UiThreadMain) { IsBackground = true, Name = "LIMS phone UI thread" };
            _thread.Start(ready);
            if (!((IAsyncResult)ready.Task).AsyncWaitHandle.WaitOne(CallTimeout))
            {
                _stop.Cancel();
                throw new TimeoutException("The phone did not start in time.");
            }
            ready.Task.GetAwaiter().GetResult();
            _running = true;
        }

        private void UiThreadMain(object state)
        {
            var ready = (TaskCompletionSource<bool>)state;
            try
            {
                FixCulture();
                _loop = MainLoop.Create();
                _loop.UnhandledException += OnLoopException;
                // The popup layer belongs to the old activity's window: a rebooted phone starts without popups.
                PopupNavigation.Instance = null;
                DeviceLog.Drain();
                DeviceLog.LineAdded += OnDeviceLine;
                Launch();
                _loop.RunUntilQuiet(TimeSpan.FromMilliseconds(500), TimeSpan.FromSeconds(15));
                ready.SetResult(true);
            }
            catch (Exception ex)
            {
                DeviceLog.LineAdded -= OnDeviceLine;
                ready.TrySetException(ex);
                return;
            }
            while (!_stop.IsCancellationRequested)
            {
                while (_requests.TryDequeue(out var request))
                {
                    request();
                }
                if (_stop.IsCancellationRequested)
                {
                    break;
                }
                _loop.Pump(TimeSpan.FromMilliseconds(250));
            }
        }

        // What Android does when the user starts the app: a new activity, OnCreate.
        private void Launch()
        {
            _focused = null;
            _keyboardOpen = false;
            _last = null;
            _activity = new MainActivity();
            try
            {
                _activity.PerformCreate(null);
            }
            catch (Exception ex)
            {
                OnLoopException(this, ex);
            }
        }

        private void OnDeviceLine(string line)
        {
            lock (_logGate)
            {
                _unseen.Add(line);
                _log.Add(line);
            }
        }

        private void OnLoopException(object sender, Exception ex)
        {
            var line = "App error: " + ex.GetType().Name + ": " + ReadOneLine(ex.Message);
            lock (_logGate)
            {
                _unseen.Add(line);
                _log.Add(line);
                _errors.Add(ex);
            }
            try
            {
                AppError?.Invoke(ex);
            }
            catch (Exception)
            {
                // A listener's failure is not the app's.
            }
        }

        private static string ReadOneLine(string text) => ScreenReader.OneLine(text);

        /// <summary>Stops the phone as Android ends the app's process: ends its UI thread and the app's sync
        /// service, whose timer and event handlers would otherwise outlive the activity.</summary>
        public void Stop()
        {
            if (!_running)
            {
                return;
            }
            if (Thread.CurrentThread == _thread)
            {
                throw new InvalidOperationException("The phone cannot be stopped from its own UI thread.");
            }
            _running = false;
            _stop.Cancel();
            _loop?.Post(() => { });
            _thread.Join(TimeSpan.FromSeconds(10));
            Eldavel.Mobile.Shared.Sync.SyncService.Instance.Dispose();
            DeviceLog.LineAdded -= OnDeviceLine;
            if (_loop != null)
            {
                _loop.UnhandledException -= OnLoopException;
            }
            Interlocked.CompareExchange(ref s_current, null, this);
        }

        public void Dispose() => Stop();

        // ---- calls onto the UI thread ----

        /// <summary>Runs <paramref name="func"/> on the phone's UI thread and returns its result.</summary>
        public T OnUi<T>(Func<T> func)
        {
            if (Thread.CurrentThread == _thread)
            {
                return func();
            }
            if (!_running)
            {
                throw new InvalidOperationException("The phone is not running.");
            }
            var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            _requests.Enqueue(() =>
            {
                try
                {
                    tcs.SetResult(func());
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            });
            _loop.Post(() => { });
            if (!((IAsyncResult)tcs.Task).AsyncWaitHandle.WaitOne(CallTimeout))
            {
                throw new TimeoutException("The phone's UI thread did not answer in time.");
            }
            return tcs.Task.GetAwaiter().GetResult();
        }

        /// <summary>Runs <paramref name="action"/> on the phone's UI thread.</summary>
        public void OnUi(Action action) => OnUi(() =>
        {
            action();
            return true;
        });

        // ---- what tests and the console use ----

        /// <summary>Carries out one command line (see <see cref="Help"/>) and returns the screen after it.</summary>
        public string Do(string command)
        {
            var (verb, _) = Split(command);
            if (verb == "quit" || verb == "exit")
            {
                Stop();
                return "(phone off)";
            }
            return OnUi(() => DoOnUi(command));
        }

        /// <summary>The screen as text: header, lines, and messages since the last action.</summary>
        public string Screen() => OnUi(() => Render(null));

        /// <summary>
        /// The "wait" command: lets background work finish (a sync, a visible spinner, work posted to the loop; at most
        /// <see cref="WaitTimeout"/>) and returns the screen, with "? still busy after N s" on top if it did not.
        /// </summary>
        public string Wait() => Do("wait");

        /// <summary>Like "wait" without the screen: true when the phone went idle within <paramref name="timeout"/>.</summary>
        public bool WaitIdle(TimeSpan? timeout = null) => OnUi(() => WaitCore(timeout ?? WaitTimeout));

        /// <summary>
        /// The number of a touchable item showing <paramref name="text"/>, or -1: the first whose text is exactly it
        /// (the part after "kind: ", e.g. "button: Select" for "Select"), else the first whose text contains it.
        /// </summary>
        public int Find(string text) => OnUi(() =>
        {
            Render(null);
            var item = _last.Items.FirstOrDefault(i => IsExactly(i, text)) ??
                       _last.Items.FirstOrDefault(i => i.Text.Contains(text, StringComparison.Ordinal));
            return item?.Number ?? -1;
        });

        private static bool IsExactly(ScreenItem item, string text)
        {
            var shown = item.Text.EndsWith(" (disabled)", StringComparison.Ordinal)
                ? item.Text.Substring(0, item.Text.Length - " (disabled)".Length)
                : item.Text;
            return shown == text || shown.EndsWith(": " + text, StringComparison.Ordinal);
        }

        /// <summary>True when the screen (texts, items, messages since the last action) contains the text.</summary>
        public bool Shows(string text) => Screen().Contains(text, StringComparison.Ordinal);

        /// <summary>The numbered items now on the screen.</summary>
        public IReadOnlyList<ScreenItem> Items => OnUi(() =>
        {
            Render(null);
            return _last.Items;
        });

        /// <summary>The page on top (a popup, the open flyout's page, the visible page), or null.</summary>
        public Page TopPage => OnUi(() => AppClosed ? null : ScreenReader.TopPage(App, out _, out _));

        /// <summary>The title of the page on top ("" when it has none).</summary>
        public string TopTitle => OnUi(() => TopPageCore()?.Title ?? string.Empty);

        /// <summary>The type name of the page on top (e.g. "LoginPage", "SelectOrgPopup").</summary>
        public string TopPageName => OnUi(() => TopPageCore()?.GetType().Name ?? string.Empty);

        /// <summary>Toasts, notifications and app errors since the last action (as printed under the screen).</summary>
        public IReadOnlyList<string> Messages => OnUi(() =>
        {
            TakeUnseen();
            return _messages.ToArray();
        });

        /// <summary>Every toast, notification and app error line since the phone started.</summary>
        public IReadOnlyList<string> Log
        {
            get
            {
                lock (_logGate)
                {
                    return _log.ToArray();
                }
            }
        }

        /// <summary>The exceptions that reached the main loop unhandled since the phone started.</summary>
        public IReadOnlyList<Exception> AppErrors
        {
            get
            {
                lock (_logGate)
                {
                    return _errors.ToArray();
                }
            }
        }

        /// <summary>Taps the first item whose text contains <paramref name="text"/>; throws when there is none.</summary>
        public string Tap(string text) => Do($"tap {Require(text)}");

        /// <summary>Types into the first item whose text contains <paramref name="text"/>, then presses Done.</summary>
        public string Type(string text, string value) => Do($"type {Require(text)} {value}");

        /// <summary>Picks, in the first picker whose text contains <paramref name="text"/>, the item named <paramref name="choice"/>.</summary>
        public string Pick(string text, string choice)
        {
            var number = Require(text);
            var item = Items.First(i => i.Number == number);
            var choices = item.Choices ?? throw new InvalidOperationException($"Item {number} ({item.Text}) is not a picker.");
            var index = choices.ToList().FindIndex(c => string.Equals(c, choice, StringComparison.Ordinal));
            if (index < 0)
            {
                index = choices.ToList().FindIndex(c => c.Contains(choice, StringComparison.Ordinal));
            }
            if (index < 0)
            {
                throw new InvalidOperationException($"Picker {number} has no item '{choice}': {string.Join(", ", choices)}");
            }
            return Do($"pick {number} {index + 1}");
        }

        private int Require(string text)
        {
            var number = Find(text);
            if (number < 0)
            {
                throw new InvalidOperationException($"Nothing touchable on the screen shows '{text}'.\n{Screen()}");
            }
            return number;
        }

        // ---- the UI-thread side ----

        private Page TopPageCore() => AppClosed ? null : ScreenReader.TopPage(App, out _, out _);

        private string DoOnUi(string line)
        {
            var (verb, rest) = Split(line);
            string note;
            switch (verb)
            {
                case "":
                case "screen":
                    note = null;
                    break;
                case "help":
                case "?":
                    note = Help;
                    break;
                case "wait":
                    note = WaitCore(WaitTimeout) ? null : $"still busy after {WaitTimeout.TotalSeconds:0} s";
                    break;
                default:
                    BeginAction();
                    note = Act(verb, rest);
                    Settle();
                    break;
            }
            return Render(note);
        }

        private string Act(string verb, string rest)
        {
            if (AppClosed && verb != "open" && verb != "network")
            {
                return "LIMS is closed (\"open\" starts it again)";
            }
            switch (verb)
            {
                case "tap":
                case "sign":
                {
                    var (item, error) = ResolveItem(rest, out _);
                    return error ?? TapItem(item, verb == "sign");
                }
                case "type":
                case "write":
                {
                    var (item, error) = ResolveItem(rest, out var text);
                    return error ?? TypeInto(item, text, pressDone: verb == "type");
                }
                case "pick":
                {
                    var (item, error) = ResolveItem(rest, out var choice);
                    return error ?? PickIn(item, choice);
                }
                case "done":
                    return PressDone();
                case "back":
                    return Back();
                case "menu":
                    return OpenMenu();
                case "outside":
                    return TapOutside();
                case "open":
                    if (!AppClosed)
                    {
                        return "LIMS is already open";
                    }
                    Launch();
                    return null;
                case "network":
                    return SetNetwork(rest);
                default:
                    return $"unknown command '{verb}' — {Help}";
            }
        }

        private void BeginAction()
        {
            TakeUnseen();
            _messages.Clear();
        }

        private void Settle() => _loop.RunUntilQuiet(SettleQuiet, SettleTimeout);

        private bool WaitCore(TimeSpan timeout)
        {
            var clock = Stopwatch.StartNew();
            while (true)
            {
                var remaining = timeout - clock.Elapsed;
                if (remaining > TimeSpan.Zero)
                {
                    _loop.RunUntilQuiet(TimeSpan.FromMilliseconds(500), remaining);
                }
                if (!IsBusy())
                {
                    return true;
                }
                if (clock.Elapsed >= timeout)
                {
                    return false;
                }
                _loop.Pump(TimeSpan.FromMilliseconds(100));
            }
        }

        private bool IsBusy()
        {
            if (AppClosed)
            {
                return false;
            }
            try
            {
                if (SyncService.Instance.IsSynchronizing)
                {
                    return true;
                }
            }
            catch (Exception)
            {
                // No sync service (the app did not initialise): nothing syncing.
            }
            return Read().Busy;
        }

        private ScreenSnapshot Read()
        {
            HookFlyout(App?.MainPage);
            return ScreenReader.Read(App, AppClosed, HookFocus, ExtraLines);
        }

        // Android's flyout renderer (a DrawerLayout) listens to the FlyoutPage's BackButtonPressed: with the drawer
        // open, the hardware back closes it and goes no further. Nothing renders here, so the phone listens instead.
        private void HookFlyout(Page main)
        {
            var flyout = FindFlyout(main);
            if (flyout == null || _hookedFlyouts.TryGetValue(flyout, out _))
            {
                return;
            }
            _hookedFlyouts.Add(flyout, null);
            flyout.BackButtonPressed += (sender, e) =>
            {
                if (!e.Handled && flyout.IsPresented)
                {
                    flyout.IsPresented = false;
                    e.Handled = true;
                }
            };
        }

        private IEnumerable<string> ExtraLines(ScreenSnapshot snapshot)
        {
            if (_keyboardOpen && _focused != null && snapshot.Items.Any(i => ReferenceEquals(i.Target, _focused)))
            {
                var item = snapshot.Items.First(i => ReferenceEquals(i.Target, _focused));
                yield return $"keyboard: open on [{item.Number}] (\"done\" presses its Done, \"back\" hides it)";
            }
        }

        private string Render(string note)
        {
            _last = Read();
            if (_keyboardOpen && (_focused == null || !_last.Items.Any(i => ReferenceEquals(i.Target, _focused))))
            {
                // The focused input left the screen: Android hides the keyboard.
                _keyboardOpen = false;
            }
            TakeUnseen();
            var sb = new StringBuilder();
            if (note != null)
            {
                sb.Append("? ").Append(note).Append('\n');
            }
            sb.Append(_last.Text);
            foreach (var message in _messages)
            {
                sb.Append('\n').Append(message);
            }
            return sb.ToString();
        }

        private void TakeUnseen()
        {
            DeviceLog.Drain();
            lock (_logGate)
            {
                _messages.AddRange(_unseen);
                _unseen.Clear();
            }
        }

        private (ScreenItem item, string error) ResolveItem(string args, out string rest)
        {
            rest = string.Empty;
            var (first, tail) = Split(args, lower: false);
            rest = tail;
            if (!int.TryParse(first, NumberStyles.None, CultureInfo.InvariantCulture, out var number))
            {
                return (null, $"which item? give its number ({Help})");
            }
            var shown = _last ?? Read();
            var old = shown.Items.FirstOrDefault(i => i.Number == number);
            if (old == null)
            {
                return (null, $"there is no item {number} on the screen");
            }
            // Act on what the user saw, if it is still there (it may have moved to another number).
            var now = Read();
            var item = now.Items.FirstOrDefault(i => i.SameAs(old));
            if (item == null)
            {
                return (null, $"item {number} ({old.Text}) is no longer on the screen");
            }
            if (!item.Enabled)
            {
                return (null, $"item {number} ({item.Text}) is disabled");
            }
            return (item, null);
        }

        // ---- actions (UI thread); the app's code runs inside loop actions so its exceptions are reported ----

        private void RunApp(Action action)
        {
            _loop.Post(action);
            _loop.RunUntilIdle();
        }

        // A task the app's code returned to the phone: if it fails, that is an app error like any other.
        private void ReportFault(Task task)
        {
            task?.ContinueWith(
                t => _loop.Post(() => OnLoopException(this, t.Exception?.GetBaseException() ?? t.Exception)),
                CancellationToken.None,
                TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously,
                TaskScheduler.Default);
        }

        private string TapItem(ScreenItem item, bool sign)
        {
            if (sign && item.Kind != ItemKind.Signature)
            {
                return $"item {item.Number} is not a signature pad";
            }
            switch (item.Kind)
            {
                case ItemKind.Button:
                    RunApp(() =>
                    {
                        if (item.Target is ImageButton imageButton)
                        {
                            imageButton.SendPressed();
                            imageButton.SendReleased();
                            imageButton.SendClicked();
                        }
                        else
                        {
                            var controller = (IButtonController)item.Target;
                            controller.SendPressed();
                            controller.SendReleased();
                            controller.SendClicked();
                        }
                    });
                    return null;
                case ItemKind.Tap:
                    RunApp(() => SendTap((View)item.Target));
                    return null;
                case ItemKind.Row:
                    RunApp(() => TapRow(item));
                    return null;
                case ItemKind.Entry:
                case ItemKind.Editor:
                case ItemKind.Search:
                    if (IsReadOnly(item.Target))
                    {
                        return $"item {item.Number} is read-only";
                    }
                    RunApp(() => Focus((VisualElement)item.Target));
                    _keyboardOpen = true;
                    return null;
                case ItemKind.Picker:
                    return $"item {item.Number} is a picker: pick {item.Number} <item number>";
                case ItemKind.DatePicker:
                    return $"item {item.Number} is a date: type {item.Number} dd/MM/yyyy";
                case ItemKind.TimePicker:
                    return $"item {item.Number} is a time: type {item.Number} HH:mm";
                case ItemKind.Slider:
                case ItemKind.Stepper:
                    return $"item {item.Number} takes a value: type {item.Number} <number>";
                case ItemKind.Switch:
                    RunApp(() => ((Switch)item.Target).IsToggled = !((Switch)item.Target).IsToggled);
                    return null;
                case ItemKind.CheckBox:
                    RunApp(() => ((CheckBox)item.Target).IsChecked = !((CheckBox)item.Target).IsChecked);
                    return null;
                case ItemKind.Radio:
                    RunApp(() => ((RadioButton)item.Target).IsChecked = true);
                    return null;
                case ItemKind.Signature:
                    RunApp(() =>
                    {
                        var pad = (SignaturePadView)item.Target;
                        var n = pad.SignaturePadCanvas.Strokes.Count;
                        pad.SignaturePadCanvas.AddStroke(new[]
                        {
                            new Point(20 + n * 5, 60), new Point(60 + n * 5, 20), new Point(100 + n * 5, 70), new Point(140 + n * 5, 30),
                        });
                    });
                    return null;
                case ItemKind.Toolbar:
                    RunApp(() => ((IMenuItemController)item.Target).Activate());
                    return null;
                default:
                    return $"item {item.Number} cannot be tapped";
            }
        }

        private static void SendTap(View view)
        {
            var taps = view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
            var single = taps.Where(t => t.NumberOfTapsRequired <= 1).ToList();
            foreach (var tap in single.Count > 0 ? single : taps)
            {
                tap.SendTapped(view);
            }
        }

        private static void TapRow(ScreenItem item)
        {
            if (item.TapView != null)
            {
                SendTap(item.TapView);
                return;
            }
            if (item.Collection != null)
            {
                var cv = item.Collection;
                switch (cv.SelectionMode)
                {
                    case SelectionMode.Single:
                        cv.SelectedItem = item.Item;
                        break;
                    case SelectionMode.Multiple:
                        if (cv.SelectedItems.Contains(item.Item))
                        {
                            cv.SelectedItems.Remove(item.Item);
                        }
                        else
                        {
                            cv.SelectedItems.Add(item.Item);
                        }
                        break;
                }
                return;
            }
            if (item.Group >= 0)
            {
                item.List.NotifyRowTapped(item.Group, item.Row, (Cell)item.Target);
            }
            else
            {
                item.List.NotifyRowTapped(item.Row, (Cell)item.Target);
            }
        }

        private static bool IsReadOnly(object target) =>
            target is InputView input && input.IsReadOnly;

        private string TypeInto(ScreenItem item, string text, bool pressDone)
        {
            text = text ?? string.Empty;
            switch (item.Kind)
            {
                case ItemKind.Entry:
                case ItemKind.Editor:
                case ItemKind.Search:
                {
                    if (IsReadOnly(item.Target))
                    {
                        return $"item {item.Number} is read-only";
                    }
                    var input = (InputView)item.Target;
                    if (!ReferenceEquals(_focused, input) || !input.IsFocused)
                    {
                        // The user taps the field first; that may change the screen (e.g. open a popup).
                        RunApp(() => Focus(input));
                        _keyboardOpen = true;
                        Settle();
                        if (!Read().Items.Any(i => ReferenceEquals(i.Target, input)))
                        {
                            return $"tapping item {item.Number} changed the screen; nothing was typed";
                        }
                    }
                    if (input.MaxLength >= 0 && text.Length > input.MaxLength)
                    {
                        text = text.Substring(0, input.MaxLength);
                    }
                    RunApp(() => input.Text = text);
                    if (pressDone)
                    {
                        RunApp(() => Done(input));
                    }
                    return null;
                }
                case ItemKind.Row when item.Target is EntryCell entryCell:
                    RunApp(() =>
                    {
                        entryCell.Text = text;
                        if (pressDone)
                        {
                            ((IEntryCellController)entryCell).SendCompleted();
                        }
                    });
                    return null;
                case ItemKind.DatePicker:
                {
                    if (!DateTime.TryParseExact(text.Trim(), new[] { "dd/MM/yyyy", "d/M/yyyy" }, CultureInfo.GetCultureInfo("en-GB"), DateTimeStyles.None, out var date))
                    {
                        return $"'{text}' is not a date dd/MM/yyyy";
                    }
                    var picker = (DatePicker)item.Target;
                    RunApp(() =>
                    {
                        Focus(picker);
                        picker.Date = date;
                        Unfocus(picker);
                    });
                    return null;
                }
                case ItemKind.TimePicker:
                {
                    if (!DateTime.TryParseExact(text.Trim(), new[] { "HH:mm", "H:mm" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out var time))
                    {
                        return $"'{text}' is not a time HH:mm";
                    }
                    var picker = (TimePicker)item.Target;
                    RunApp(() =>
                    {
                        Focus(picker);
                        picker.Time = time.TimeOfDay;
                        Unfocus(picker);
                    });
                    return null;
                }
                case ItemKind.Slider:
                case ItemKind.Stepper:
                {
                    if (!double.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
                    {
                        return $"'{text}' is not a number";
                    }
                    RunApp(() =>
                    {
                        if (item.Target is Slider slider)
                        {
                            slider.Value = value;
                        }
                        else
                        {
                            ((Stepper)item.Target).Value = value;
                        }
                    });
                    return null;
                }
                case ItemKind.Picker:
                    return $"item {item.Number} is a picker: pick {item.Number} <item number>";
                default:
                    return $"item {item.Number} takes no typing";
            }
        }

        // The keyboard's Done (Forms' Android entry): the field loses focus, the keyboard hides, then Completed.
        private void Done(InputView input)
        {
            Unfocus(input);
            _keyboardOpen = false;
            switch (input)
            {
                case Entry entry:
                    ((IEntryController)entry).SendCompleted();
                    break;
                case Editor editor:
                    ((IEditorController)editor).SendCompleted();
                    break;
                case SearchBar search:
                    ((ISearchBarController)search).OnSearchButtonPressed();
                    break;
            }
        }

        private string PressDone()
        {
            if (!_keyboardOpen || !(_focused is InputView input))
            {
                return "the keyboard is not open";
            }
            RunApp(() => Done(input));
            return null;
        }

        private string PickIn(ScreenItem item, string choice)
        {
            if (item.Kind != ItemKind.Picker)
            {
                return $"item {item.Number} is not a picker";
            }
            var picker = (Picker)item.Target;
            if (!int.TryParse(choice?.Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out var k) || k < 1 || k > picker.Items.Count)
            {
                return $"picker {item.Number} has items 1 to {picker.Items.Count}";
            }
            RunApp(() =>
            {
                Focus(picker);
                picker.SelectedIndex = k - 1;
                Unfocus(picker);
            });
            return null;
        }

        private string Back()
        {
            if (_keyboardOpen)
            {
                // Android's first back hides the keyboard; the field keeps its focus.
                _keyboardOpen = false;
                return null;
            }
            RunApp(() => _activity.OnBackPressed());
            return null;
        }

        private string OpenMenu()
        {
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                return "a popup covers the screen";
            }
            var flyout = FindFlyout(App?.MainPage);
            if (flyout == null)
            {
                return "this screen has no menu";
            }
            RunApp(() => flyout.IsPresented = true);
            return null;
        }

        private static FlyoutPage FindFlyout(Page page)
        {
            while (page != null)
            {
                switch (page)
                {
                    case FlyoutPage fp:
                        return fp;
                    case NavigationPage np:
                        page = np.CurrentPage;
                        break;
                    case IPageContainer<Page> container:
                        page = container.CurrentPage;
                        break;
                    default:
                        return null;
                }
            }
            return null;
        }

        private string TapOutside()
        {
            var popups = PopupNavigation.Instance.PopupStack;
            if (popups.Count > 0)
            {
                var top = popups[popups.Count - 1];
                RunApp(() => ReportFault(top.SendBackgroundClick()));
                return null;
            }
            var flyout = FindFlyout(App?.MainPage);
            if (flyout != null && flyout.IsPresented)
            {
                RunApp(() => flyout.IsPresented = false);
                return null;
            }
            return "nothing to tap outside of (no popup, no open menu)";
        }

        private static string SetNetwork(string setting)
        {
            switch (setting?.Trim().ToLowerInvariant())
            {
                case "wifi":
                    Environment.SetEnvironmentVariable(Xamarin.Essentials.Connectivity.OverrideVariable, "wifi");
                    return "network: Wi-Fi";
                case "none":
                    Environment.SetEnvironmentVariable(Xamarin.Essentials.Connectivity.OverrideVariable, "none");
                    return "network: none";
                case "auto":
                    Environment.SetEnvironmentVariable(Xamarin.Essentials.Connectivity.OverrideVariable, null);
                    return "network: this machine's";
                default:
                    return "network wifi|none|auto";
            }
        }

        // ---- focus, as an Android renderer keeps it: one focused input; Focus()/Unfocus() requests are honoured ----

        private void HookFocus(VisualElement element)
        {
            if (!(element is InputView || element is Picker || element is DatePicker || element is TimePicker))
            {
                return;
            }
            if (_hooked.TryGetValue(element, out _))
            {
                return;
            }
            _hooked.Add(element, null);
            element.FocusChangeRequested += OnFocusChangeRequested;
        }

        private void OnFocusChangeRequested(object sender, VisualElement.FocusRequestArgs e)
        {
            var element = (VisualElement)sender;
            if (e.Focus)
            {
                if (!element.IsVisible || !element.IsEnabled)
                {
                    e.Result = false;
                    return;
                }
                Focus(element);
                _keyboardOpen = element is InputView;
            }
            else
            {
                Unfocus(element);
                if (ReferenceEquals(_focused, null))
                {
                    _keyboardOpen = false;
                }
            }
            e.Result = true;
        }

        private void Focus(VisualElement element)
        {
            if (ReferenceEquals(_focused, element) && element.IsFocused)
            {
                return;
            }
            var previous = _focused;
            _focused = element;
            if (previous != null && previous.IsFocused)
            {
                previous.SetValue(IsFocusedKey, false);
            }
            if (!element.IsFocused)
            {
                element.SetValue(IsFocusedKey, true);
            }
        }

        private void Unfocus(VisualElement element)
        {
            if (ReferenceEquals(_focused, element))
            {
                _focused = null;
            }
            if (element.IsFocused)
            {
                element.SetValue(IsFocusedKey, false);
            }
        }

        private static (string verb, string rest) Split(string line, bool lower = true)
        {
            line = (line ?? string.Empty).Trim();
            var space = line.IndexOfAny(new[] { ' ', '\t' });
            var verb = space < 0 ? line : line.Substring(0, space);
            var rest = space < 0 ? string.Empty : line.Substring(space + 1).TrimStart();
            return (lower ? verb.ToLowerInvariant() : verb, rest);
        }
    }
}
