// The console phone that stands in for the Android device: this part is its "eyes". It reads what the phone's
// screen shows from the live Xamarin.Forms tree (there is no renderer): the page on top (a popup first, else the
// open flyout, else the visible page), then, walking the visual tree in order and skipping invisible subtrees, the
// texts a user reads and the things a user can touch, numbered so that commands can address them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Eldavel.Mobile.Shared.Forms.CustomClasses;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SignaturePad.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace LIMS.Device
{
    /// <summary>What a numbered item on the screen is, which decides what tap/type/pick do with it.</summary>
    public enum ItemKind
    {
        Entry,
        Editor,
        Search,
        Button,
        Tap,
        Row,
        Picker,
        DatePicker,
        TimePicker,
        Switch,
        CheckBox,
        Radio,
        Slider,
        Stepper,
        Signature,
        Toolbar,
    }

    /// <summary>One numbered (touchable) item of a screen.</summary>
    public sealed class ScreenItem
    {
        public int Number { get; internal set; }

        public ItemKind Kind { get; internal set; }

        /// <summary>The element touched: the view, the toolbar item, or for a list row the cell.</summary>
        public object Target { get; internal set; }

        /// <summary>The text printed after "[N] ".</summary>
        public string Text { get; internal set; }

        public bool Enabled { get; internal set; }

        /// <summary>Picker items, in order (the numbers "pick" takes, from 1).</summary>
        public IReadOnlyList<string> Choices { get; internal set; }

        internal ListView List { get; set; }

        internal CollectionView Collection { get; set; }

        internal object Item { get; set; }

        internal int Group { get; set; } = -1;

        internal int Row { get; set; }

        /// <summary>For a row: its view when that view has a TapGestureRecognizer (the tap goes there).</summary>
        internal View TapView { get; set; }

        internal bool SameAs(ScreenItem other) =>
            other != null && other.Kind == Kind && ReferenceEquals(other.Target, Target) && Equals(other.Item, Item);

        public override string ToString() => $"[{Number}] {Text}";
    }

    /// <summary>What the screen showed at one moment.</summary>
    public sealed class ScreenSnapshot
    {
        /// <summary>The page on top (a popup, the open flyout's page, or the visible page); null when no app shows.</summary>
        public Page Top { get; internal set; }

        /// <summary>The header line (without the "== " / " ==").</summary>
        public string Header { get; internal set; }

        public IReadOnlyList<string> Lines { get; internal set; }

        public IReadOnlyList<ScreenItem> Items { get; internal set; }

        /// <summary>A running ActivityIndicator is visible (the app shows it is working).</summary>
        public bool Busy { get; internal set; }

        public string Text => string.Join("\n", Lines);
    }

    internal sealed class ScreenReader
    {
        private const string Indent = "    ";

        private static readonly ConditionalWeakTable<CollectionView, Dictionary<object, View>> CollectionViews =
            new ConditionalWeakTable<CollectionView, Dictionary<object, View>>();

        private readonly List<string> _lines = new List<string>();
        private readonly List<ScreenItem> _items = new List<ScreenItem>();
        private readonly Action<VisualElement> _onFocusable;
        private bool _busy;
        private string _rowPrefix;
        private bool _suppressPlain;

        private ScreenReader(Action<VisualElement> onFocusable)
        {
            _onFocusable = onFocusable;
        }

        /// <summary>
        /// Reads the screen. <paramref name="onFocusable"/> is called for each input the user could focus (the phone
        /// hooks its focus requests); <paramref name="extraLines"/> are appended before the items (e.g. keyboard).
        /// </summary>
        public static ScreenSnapshot Read(Application app, bool appClosed, Action<VisualElement> onFocusable, Func<ScreenSnapshot, IEnumerable<string>> extraLines = null)
        {
            var reader = new ScreenReader(onFocusable);
            return reader.ReadCore(app, appClosed, extraLines);
        }

        /// <summary>The page a user sees on top and how it is shown ("popup", "menu" or null).</summary>
        public static Page TopPage(Application app, out string how, out Page under)
        {
            how = null;
            under = null;
            var main = app?.MainPage;
            var page = main == null ? null : Resolve(main, out var flyoutOpen);
            var popups = PopupNavigation.Instance.PopupStack;
            if (popups.Count > 0)
            {
                how = "popup";
                under = page;
                return popups[popups.Count - 1];
            }
            if (page != null && IsFlyoutOpen(main, page))
            {
                how = "menu";
            }
            return page;
        }

        private static bool IsFlyoutOpen(Page main, Page page)
        {
            for (Element e = page; e != null; e = e.Parent)
            {
                if (e.Parent is FlyoutPage fp && ReferenceEquals(fp.Flyout, e) && fp.IsPresented)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>The innermost visible page of a page container, modal pages first.</summary>
        internal static Page Resolve(Page page, out bool flyoutOpen)
        {
            flyoutOpen = false;
            var guard = 0;
            while (page != null && guard++ < 32)
            {
                var modal = page.Navigation?.ModalStack;
                if (modal != null && modal.Count > 0 && !ReferenceEquals(modal[modal.Count - 1], page))
                {
                    page = modal[modal.Count - 1];
                    continue;
                }
                switch (page)
                {
                    case FlyoutPage fp:
                        if (fp.IsPresented && fp.Flyout != null)
                        {
                            flyoutOpen = true;
                            page = fp.Flyout;
                        }
                        else
                        {
                            page = fp.Detail;
                        }
                        continue;
                    case NavigationPage np:
                        if (np.CurrentPage == null)
                        {
                            return np;
                        }
                        page = np.CurrentPage;
                        continue;
                    case IPageContainer<Page> container when container.CurrentPage != null:
                        page = container.CurrentPage;
                        continue;
                }
                return page;
            }
            return page;
        }

        internal static string Describe(Page page)
        {
            if (page == null)
            {
                return "(no page)";
            }
            var name = page.GetType().Name;
            return string.IsNullOrWhiteSpace(page.Title) ? $"({name})" : $"{OneLine(page.Title)} ({name})";
        }

        private ScreenSnapshot ReadCore(Application app, bool appClosed, Func<ScreenSnapshot, IEnumerable<string>> extraLines)
        {
            var snapshot = new ScreenSnapshot();
            if (appClosed)
            {
                snapshot.Header = "home screen";
                _lines.Add("== home screen ==");
                _lines.Add(Indent + "LIMS is closed (\"open\" starts it again)");
                return Finish(snapshot, extraLines);
            }
            var top = TopPage(app, out var how, out var under);
            snapshot.Top = top;
            if (top == null)
            {
                snapshot.Header = "blank screen";
                _lines.Add("== blank screen ==");
                return Finish(snapshot, extraLines);
            }
            switch (how)
            {
                case "popup":
                    snapshot.Header = $"popup {Describe(top)} over {Describe(under)}";
                    break;
                case "menu":
                    snapshot.Header = $"{Describe(top)} · menu open";
                    break;
                default:
                    snapshot.Header = Describe(top);
                    break;
            }
            _lines.Add($"== {snapshot.Header} ==");
            if (how == null)
            {
                AddBar(top);
            }
            foreach (var child in Children(top))
            {
                Walk(child, true);
            }
            return Finish(snapshot, extraLines);
        }

        private ScreenSnapshot Finish(ScreenSnapshot snapshot, Func<ScreenSnapshot, IEnumerable<string>> extraLines)
        {
            snapshot.Busy = _busy;
            snapshot.Items = _items.ToArray();
            if (extraLines != null)
            {
                foreach (var line in extraLines(snapshot) ?? Enumerable.Empty<string>())
                {
                    _lines.Add(Indent + line);
                }
            }
            snapshot.Lines = _lines.ToArray();
            return snapshot;
        }

        // The navigation bar of a page shown in a NavigationPage: the menu (hamburger) on the root of a flyout's
        // detail, the back arrow on a pushed page, and the page's toolbar items.
        private void AddBar(Page page)
        {
            if (page.Parent is NavigationPage np && NavigationPage.GetHasNavigationBar(page))
            {
                var depth = np.Navigation.NavigationStack.Count;
                if (depth > 1 && NavigationPage.GetHasBackButton(page))
                {
                    _lines.Add(Indent + "bar: ← back");
                }
                else if (np.Parent is FlyoutPage fp && ReferenceEquals(fp.Detail, np))
                {
                    _lines.Add(Indent + "bar: ≡ menu");
                }
            }
            foreach (var item in page.ToolbarItems)
            {
                var text = !string.IsNullOrWhiteSpace(item.Text) ? OneLine(item.Text) : ImageName(item.IconImageSource);
                Add(ItemKind.Toolbar, item, "toolbar: " + text, item.IsEnabled);
            }
        }

        private void Walk(Element element, bool touchable)
        {
            if (element is VisualElement ve)
            {
                // Only IsVisible hides an element here, and nothing is clipped or scrolled. An
                // element with Opacity 0, with zero size, laid out off screen, or scrolled out of
                // view in a ScrollView is still read and numbered, though a device screen would
                // not show it.
                if (!ve.IsVisible)
                {
                    return;
                }
                _onFocusable?.Invoke(ve);
            }
            var enabled = touchable && (!(element is VisualElement v) || (v.IsEnabled && !v.InputTransparent));
            // A transparent layout that cascades makes its children untouchable too.
            var childTouchable = touchable && (!(element is VisualElement v2) || v2.IsEnabled) &&
                                 !(element is Layout layoutT && layoutT.InputTransparent && layoutT.CascadeInputTransparent);

            switch (element)
            {
                case Label label:
                {
                    var text = LabelText(label);
                    if (HasTap(label))
                    {
                        Add(ItemKind.Tap, label, "tap: " + text, enabled);
                    }
                    else
                    {
                        Plain(text);
                    }
                    return;
                }
                case Button button:
                {
                    var text = OneLine(Transform(button.Text, button.TextTransform));
                    if (string.IsNullOrEmpty(text))
                    {
                        text = ImageName(button.ImageSource);
                    }
                    Add(ItemKind.Button, button, "button: " + text, enabled);
                    return;
                }
                case ImageButton imageButton:
                    Add(ItemKind.Button, imageButton, "button: " + ImageName(imageButton.Source), enabled);
                    return;
                case Entry entry:
                {
                    var kind = entry.IsPassword ? "password" : "entry";
                    var value = entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : OneLine(entry.Text);
                    var text = Quoted(kind, entry.Placeholder) + ": " + value;
                    if (entry.IsReadOnly)
                    {
                        text += " (read-only)";
                    }
                    Add(ItemKind.Entry, entry, text, enabled);
                    return;
                }
                case Editor editor:
                {
                    var text = Quoted("editor", editor.Placeholder) + ": " + OneLine(editor.Text);
                    if (editor.IsReadOnly)
                    {
                        text += " (read-only)";
                    }
                    Add(ItemKind.Editor, editor, text, enabled);
                    return;
                }
                case SearchBar search:
                    Add(ItemKind.Search, search, Quoted("search", search.Placeholder) + ": " + OneLine(search.Text), enabled);
                    return;
                case Picker picker:
                {
                    var choices = picker.Items.Select(OneLine).ToArray();
                    var selected = picker.SelectedIndex >= 0 && picker.SelectedIndex < choices.Length ? choices[picker.SelectedIndex] : "(none)";
                    var item = Add(ItemKind.Picker, picker, Quoted("picker", picker.Title) + ": " + selected, enabled);
                    item.Choices = choices;
                    // The choices are printed under the picker on every screen, numbered from 1 as
                    // "pick" takes them, whereas a device shows them only in the dialog that opens
                    // on a tap. For example, Items "A", "B" with SelectedIndex 1 prints "picker:
                    // B" followed by "1. A" and "2. B".
                    for (var i = 0; i < choices.Length; i++)
                    {
                        _lines.Add($"{Indent}    {i + 1}. {choices[i]}");
                    }
                    return;
                }
                case DatePicker datePicker:
                    Add(ItemKind.DatePicker, datePicker, "date: " + FormatDate(datePicker), enabled);
                    return;
                case TimePicker timePicker:
                    Add(ItemKind.TimePicker, timePicker, "time: " + FormatTime(timePicker), enabled);
                    return;
                case Switch sw:
                    Add(ItemKind.Switch, sw, "switch: " + (sw.IsToggled ? "on" : "off"), enabled);
                    return;
                case CheckBox checkBox:
                    Add(ItemKind.CheckBox, checkBox, "checkbox: " + (checkBox.IsChecked ? "on" : "off"), enabled);
                    return;
                case RadioButton radio:
                    Add(ItemKind.Radio, radio, "radio: " + OneLine(radio.Content?.ToString()) + ": " + (radio.IsChecked ? "on" : "off"), enabled);
                    return;
                case Slider slider:
                    Add(ItemKind.Slider, slider, "slider: " + slider.Value.ToString("0.##", CultureInfo.InvariantCulture), enabled);
                    return;
                case Stepper stepper:
                    Add(ItemKind.Stepper, stepper, "stepper: " + stepper.Value.ToString("0.##", CultureInfo.InvariantCulture), enabled);
                    return;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                    {
                        _busy = true;
                        Plain("(busy)");
                    }
                    return;
                case ProgressBar progress:
                    Plain("progress: " + progress.Progress.ToString("P0", CultureInfo.InvariantCulture));
                    return;
                case Image image:
                    if (HasTap(image))
                    {
                        Add(ItemKind.Tap, image, "tap: " + ImageName(image.Source), enabled);
                    }
                    return;
                case SignaturePadView pad:
                {
                    var strokes = pad.SignaturePadCanvas.Strokes.Count;
                    var state = pad.IsBlank ? "blank" : $"signed ({strokes} stroke{(strokes == 1 ? string.Empty : "s")})";
                    Add(ItemKind.Signature, pad, "signature pad: " + state, enabled);
                    return;
                }
                case WebView webView:
                    Plain("web: " + (webView.Source is UrlWebViewSource url ? url.Url : "(page)"));
                    return;
                case CustomHybridWebView hybrid:
                    Plain("web: " + hybrid.Source);
                    return;
                case ListView listView:
                    WalkList(listView, childTouchable);
                    return;
                case CollectionView collectionView:
                    WalkCollection(collectionView, childTouchable);
                    return;
                case View view when HasTap(view):
                {
                    // A tappable layout (Grid, Frame, StackLayout...). Holding only texts and images, it is one
                    // item with the texts inside. Holding touchable things too (e.g. a page-wide grid that closes
                    // suggestion lists), it is "tap: (area)" and what it holds is listed after it as usual.
                    if (HasTouchable(view))
                    {
                        Add(ItemKind.Tap, view, "tap: (area)", enabled);
                        foreach (var child in Children(view))
                        {
                            Walk(child, childTouchable);
                        }
                        return;
                    }
                    Add(ItemKind.Tap, view, "tap: " + Shorten(CollectTexts(view)), enabled);
                    return;
                }
            }
            foreach (var child in Children(element))
            {
                Walk(child, childTouchable);
            }
        }

        /// <summary>True when something visible inside the view (not the view itself) can be touched.</summary>
        private static bool HasTouchable(Element root)
        {
            foreach (var child in Children(root))
            {
                if (child is VisualElement ve && !ve.IsVisible)
                {
                    continue;
                }
                switch (child)
                {
                    case InputView _:
                    case Button _:
                    case ImageButton _:
                    case Picker _:
                    case DatePicker _:
                    case TimePicker _:
                    case Switch _:
                    case CheckBox _:
                    case RadioButton _:
                    case Slider _:
                    case Stepper _:
                    case ListView _:
                    case CollectionView _:
                    case SignaturePadView _:
                        return true;
                    case View view when HasTap(view):
                        return true;
                }
                if (HasTouchable(child))
                {
                    return true;
                }
            }
            return false;
        }

        private void WalkList(ListView listView, bool touchable)
        {
            if (listView.Header is View header)
            {
                Walk(header, touchable);
            }
            else if (listView.Header is string headerText)
            {
                Plain(headerText);
            }
            var templated = ((ITemplatedItemsView<Cell>)listView).TemplatedItems;
            var enabled = touchable && listView.IsEnabled && !listView.InputTransparent;
            var rows = 0;
            // Every row of TemplatedItems is listed at once, with no scrolling, whereas a device's
            // ListView shows only the rows that fit in view.
            if (listView.IsGroupingEnabled)
            {
                for (var g = 0; g < templated.Count; g++)
                {
                    var group = templated.GetGroup(g);
                    var headerCell = group.HeaderContent;
                    if (headerCell != null)
                    {
                        Plain("group: " + CellText(headerCell));
                    }
                    for (var i = 0; i < group.Count; i++)
                    {
                        AddRow(listView, group[i], g, i, $"row {g + 1}.{i + 1}", enabled);
                        rows++;
                    }
                }
            }
            else
            {
                for (var i = 0; i < templated.Count; i++)
                {
                    AddRow(listView, templated[i], -1, i, $"row {i + 1}", enabled);
                    rows++;
                }
            }
            if (rows == 0)
            {
                Plain("(empty list)");
            }
            if (listView.IsRefreshing)
            {
                _busy = true;
                Plain("(refreshing)");
            }
            if (listView.Footer is View footer)
            {
                Walk(footer, touchable);
            }
            else if (listView.Footer is string footerText)
            {
                Plain(footerText);
            }
        }

        private void AddRow(ListView listView, Cell cell, int group, int index, string name, bool enabled)
        {
            var rowEnabled = enabled && (cell?.IsEnabled ?? false);
            if (cell is ViewCell viewCell)
            {
                var view = viewCell.View;
                if (view != null && !view.IsVisible)
                {
                    return;
                }
                var tapView = view != null && HasTap(view) ? view : null;
                var texts = Shorten(view == null ? string.Empty : CollectTexts(view), 200);
                var tapEnabled = tapView == null || (view.IsEnabled && !view.InputTransparent);
                var item = Add(ItemKind.Row, cell, $"{name}: {texts}", rowEnabled && tapEnabled);
                item.List = listView;
                item.Group = group;
                item.Row = index;
                item.TapView = tapView;
                item.Item = cell.BindingContext;
                if (view == null)
                {
                    return;
                }
                // Touchable things inside the row get their own numbers, named after the row.
                var prefix = _rowPrefix;
                var suppress = _suppressPlain;
                _rowPrefix = name + " › ";
                _suppressPlain = true;
                if (tapView != null)
                {
                    foreach (var child in Children(view))
                    {
                        Walk(child, rowEnabled);
                    }
                }
                else
                {
                    Walk(view, rowEnabled);
                }
                _rowPrefix = prefix;
                _suppressPlain = suppress;
                return;
            }
            var rowItem = Add(ItemKind.Row, cell, $"{name}: {CellText(cell)}", rowEnabled);
            rowItem.List = listView;
            rowItem.Group = group;
            rowItem.Row = index;
            rowItem.Item = cell?.BindingContext;
        }

        private void WalkCollection(CollectionView collectionView, bool touchable)
        {
            var enabled = touchable && collectionView.IsEnabled && !collectionView.InputTransparent;
            if (collectionView.Header is View header)
            {
                Walk(header, touchable);
            }
            var items = (collectionView.ItemsSource as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();
            var views = CollectionViews.GetOrCreateValue(collectionView);
            // Every item of ItemsSource gets a view and a number here, not only the items a device
            // would have scrolled into view.
            for (var i = 0; i < items.Count; i++)
            {
                var data = items[i];
                var view = data != null ? CollectionItemView(collectionView, views, data) : null;
                var text = view != null ? CollectTexts(view) : OneLine(data?.ToString());
                var selected = collectionView.SelectionMode == SelectionMode.Single && Equals(collectionView.SelectedItem, data) ||
                               collectionView.SelectionMode == SelectionMode.Multiple && collectionView.SelectedItems?.Contains(data) == true;
                var item = Add(ItemKind.Row, view ?? (object)collectionView, $"item {i + 1}: {Shorten(text, 200)}{(selected ? " (selected)" : string.Empty)}", enabled);
                item.Collection = collectionView;
                item.Item = data;
                item.Row = i;
                item.TapView = view != null && HasTap(view) ? view : null;
                if (view != null)
                {
                    var prefix = _rowPrefix;
                    var suppress = _suppressPlain;
                    _rowPrefix = $"item {i + 1} › ";
                    _suppressPlain = true;
                    foreach (var child in item.TapView != null ? Children(view) : new[] { view })
                    {
                        Walk(child, enabled);
                    }
                    _rowPrefix = prefix;
                    _suppressPlain = suppress;
                }
            }
            if (items.Count == 0)
            {
                if (collectionView.EmptyView is View emptyView)
                {
                    Walk(emptyView, touchable);
                }
                else
                {
                    Plain(collectionView.EmptyView?.ToString() ?? "(empty list)");
                }
            }
        }

        // CollectionView makes item views only in its renderer; the phone makes them from the template once per
        // item and keeps them, so bindings stay live and taps reach the same view.
        private static View CollectionItemView(CollectionView collectionView, Dictionary<object, View> views, object data)
        {
            if (views.TryGetValue(data, out var cached))
            {
                return cached;
            }
            View view = null;
            try
            {
                var template = collectionView.ItemTemplate;
                if (template is DataTemplateSelector selector)
                {
                    template = selector.SelectTemplate(data, collectionView);
                }
                var content = template?.CreateContent();
                view = content as View ?? (content as ViewCell)?.View;
                if (view != null)
                {
                    view.BindingContext = data;
                }
            }
            catch (Exception)
            {
                view = null;
            }
            views[data] = view;
            return view;
        }

        private ScreenItem Add(ItemKind kind, object target, string text, bool enabled)
        {
            var item = new ScreenItem
            {
                Number = _items.Count + 1,
                Kind = kind,
                Target = target,
                Text = (_rowPrefix ?? string.Empty) + text + (enabled ? string.Empty : " (disabled)"),
                Enabled = enabled,
            };
            _items.Add(item);
            _lines.Add(item.ToString());
            return item;
        }

        private void Plain(string text)
        {
            if (_suppressPlain || string.IsNullOrWhiteSpace(text))
            {
                return;
            }
            _lines.Add(Indent + text);
        }

        internal static bool HasTap(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        /// <summary>The children in the order a user reads them: a Grid's by row, then column, then declaration.</summary>
        internal static IEnumerable<Element> Children(Element element)
        {
            if (element == null)
            {
                return Enumerable.Empty<Element>();
            }
            var children = ((IElementController)element).LogicalChildren.OfType<Element>().ToList();
            // Reading order comes only from the attached Row and Column values, so RowSpan,
            // ColumnSpan and on-screen size play no part. Children that share a cell keep their
            // declaration order through the last ThenBy on the original index.
            if (element is Grid)
            {
                return children
                    .Select((child, index) => (child, index))
                    .OrderBy(c => c.child is BindableObject b ? Grid.GetRow(b) : 0)
                    .ThenBy(c => c.child is BindableObject b ? Grid.GetColumn(b) : 0)
                    .ThenBy(c => c.index)
                    .Select(c => c.child)
                    .ToList();
            }
            return children;
        }

        /// <summary>The texts inside a view (labels, and image names when there is no text), joined with " | ".</summary>
        internal static string CollectTexts(Element root)
        {
            var texts = new List<string>();
            var images = new List<string>();
            Collect(root, texts, images);
            return texts.Count > 0 ? string.Join(" | ", texts) : string.Join(" ", images);
        }

        private static void Collect(Element element, List<string> texts, List<string> images)
        {
            if (element is VisualElement ve && !ve.IsVisible)
            {
                return;
            }
            switch (element)
            {
                case Label label:
                {
                    var text = LabelText(label);
                    if (!string.IsNullOrWhiteSpace(text))
                    {
                        texts.Add(text);
                    }
                    return;
                }
                case Image image:
                    images.Add(ImageName(image.Source));
                    return;
                case ListView _:
                case CollectionView _:
                case Entry _:
                case Editor _:
                case Button _:
                case Picker _:
                    return;
            }
            foreach (var child in Children(element))
            {
                Collect(child, texts, images);
            }
        }

        private static string CellText(Cell cell)
        {
            switch (cell)
            {
                case null:
                    return string.Empty;
                case TextCell textCell:
                {
                    var text = OneLine(textCell.Text);
                    return string.IsNullOrWhiteSpace(textCell.Detail) ? text : text + " | " + OneLine(textCell.Detail);
                }
                case SwitchCell switchCell:
                    return OneLine(switchCell.Text) + ": " + (switchCell.On ? "on" : "off");
                case EntryCell entryCell:
                    return OneLine(entryCell.Label) + ": " + OneLine(entryCell.Text);
                case ViewCell viewCell:
                    return viewCell.View == null ? string.Empty : CollectTexts(viewCell.View);
                default:
                    return cell.ToString();
            }
        }

        internal static string LabelText(Label label)
        {
            var text = label.FormattedText != null
                ? string.Concat(label.FormattedText.Spans.Select(s => s.Text))
                : label.Text;
            return OneLine(Transform(text, label.TextTransform));
        }

        private static string Transform(string text, TextTransform transform)
        {
            if (text == null)
            {
                return null;
            }
            switch (transform)
            {
                case TextTransform.Uppercase:
                    return text.ToUpper(CultureInfo.CurrentCulture);
                case TextTransform.Lowercase:
                    return text.ToLower(CultureInfo.CurrentCulture);
                default:
                    return text;
            }
        }

        internal static string ImageName(ImageSource source)
        {
            switch (source)
            {
                case null:
                    return "[image]";
                case FileImageSource file:
                    return "[" + file.File + "]";
                case UriImageSource uri:
                    return "[" + uri.Uri + "]";
                case FontImageSource font:
                    return "[" + font.Glyph + "]";
                default:
                    return "[image]";
            }
        }

        private static string FormatDate(DatePicker picker)
        {
            try
            {
                return picker.Date.ToString(string.IsNullOrEmpty(picker.Format) ? "d" : picker.Format, CultureInfo.CurrentCulture);
            }
            catch (FormatException)
            {
                return picker.Date.ToString("dd/MM/yyyy", CultureInfo.CurrentCulture);
            }
        }

        private static string FormatTime(TimePicker picker)
        {
            try
            {
                return DateTime.Today.Add(picker.Time).ToString(string.IsNullOrEmpty(picker.Format) ? "t" : picker.Format, CultureInfo.CurrentCulture);
            }
            catch (FormatException)
            {
                return DateTime.Today.Add(picker.Time).ToString("HH:mm", CultureInfo.CurrentCulture);
            }
        }

        private static string Quoted(string kind, string placeholder) =>
            string.IsNullOrWhiteSpace(placeholder) ? kind : $"{kind} \"{OneLine(placeholder)}\"";

        internal static string OneLine(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            var sb = new StringBuilder(text.Length);
            var lines = text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
            foreach (var line in lines)
            {
                var trimmed = line.Trim();
                if (trimmed.Length == 0)
                {
                    continue;
                }
                if (sb.Length > 0)
                {
                    sb.Append(" / ");
                }
                sb.Append(trimmed);
            }
            return sb.ToString();
        }

        private static string Shorten(string text, int max = 120) =>
            text == null || text.Length <= max ? text : text.Substring(0, max - 1) + "…";
    }
}
