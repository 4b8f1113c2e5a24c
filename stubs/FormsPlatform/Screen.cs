// Stand-in for the phone's screen and touch (what the Android renderers show and forward):
// the current page as text, taps and typing found by the text shown, and the alerts and
// action sheets pages raise through MessagingCenter (Page.AlertSignalName, ActionSheetSignalName).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace FormsPlatform
{
    /// <summary>The screen: Text() of the visible page, Tap(text), Type(field, text), Back() and the dialogs shown.</summary>
    public static class Screen
    {
        /// <summary>An alert or action sheet waiting for an answer.</summary>
        public class Dialog
        {
            public string Title { get; internal set; }
            public string Message { get; internal set; }
            public IReadOnlyList<string> Buttons { get; internal set; }
            public string Cancel { get; internal set; }
            internal Action<string> Answer;
        }

        class Target
        {
            public string[] Names;
            public Element Element;
            public Func<bool> Tap;
            public Action<string> Set;
            public string[] Row = new string[0];
        }

        class Context
        {
            public readonly StringBuilder Text = new StringBuilder();
            public readonly List<Target> Tappables = new List<Target>();
            public readonly List<Target> Fields = new List<Target>();
            public readonly Dictionary<Element, Action> ItemTaps = new Dictionary<Element, Action>();
            public string LastLabel;
            public Target Unnamed;

            public void Line(int depth, string text) => Text.Append(' ', depth * 2).AppendLine(text);
        }

        /// <summary>How many items of one list are realized and shown.</summary>
        public static int MaxListItems { get; set; } = 100;

        static readonly List<Dialog> Dialogs = new List<Dialog>();
        static readonly object Subscriber = new object();
        static readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> Realized = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();
        static Page _shown;

        /// <summary>
        /// Alerts and action sheets are queued in Dialogs and wait for Tap or Back to answer them,
        /// whereas Android shows them as native dialogs.
        /// </summary>
        internal static void Init()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(Subscriber, Page.AlertSignalName, (page, a) =>
                Show(a.Title, a.Message, new[] { a.Accept, a.Cancel }, a.Cancel, s => a.SetResult(s != null && s == a.Accept)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Subscriber, Page.ActionSheetSignalName, (page, a) =>
                Show(a.Title, null, (a.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { a.Destruction, a.Cancel }), a.Cancel, a.SetResult));
        }

        static void Show(string title, string message, IEnumerable<string> buttons, string cancel, Action<string> answer)
        {
            lock (Dialogs)
                Dialogs.Add(new Dialog { Title = title, Message = message, Buttons = buttons.Where(b => b != null).ToList(), Cancel = cancel, Answer = answer });
        }

        /// <summary>The alert or action sheet on top, or null.</summary>
        public static Dialog OpenDialog
        {
            get { lock (Dialogs) return Dialogs.LastOrDefault(); }
        }

        static void Answer(Dialog dialog, string button)
        {
            lock (Dialogs)
                Dialogs.Remove(dialog);
            dialog.Answer(button);
        }

        /// <summary>The page the user sees: the top modal page, else the main page, followed through
        /// navigation, tabbed, flyout and shell containers.</summary>
        public static Page CurrentPage
        {
            get
            {
                var main = Application.Current?.MainPage;
                if (main == null)
                    return null;
                var modals = main.Navigation.ModalStack;
                return Visible(modals.Count > 0 ? modals[modals.Count - 1] : main);
            }
        }

        static Page Visible(Page page)
        {
            switch (page)
            {
                case NavigationPage n when n.CurrentPage != null:
                    return Visible(n.CurrentPage);
                case FlyoutPage f:
                    return Visible(f.IsPresented || f.Detail == null ? f.Flyout : f.Detail);
                case TabbedPage t when t.CurrentPage != null:
                    return Visible(t.CurrentPage);
                case Shell s:
                    var section = s.CurrentItem?.CurrentItem;
                    if (section == null)
                        return s;
                    if (section.Stack.Count > 1)
                        return Visible(section.Stack[section.Stack.Count - 1]);
                    return section.CurrentItem == null ? s : Visible(((IShellContentController)section.CurrentItem).GetOrCreateContent());
                default:
                    return page;
            }
        }

        /// <summary>Sends Appearing to a page that became visible and Disappearing to the one it hides,
        /// as the renderers do; true when the visible page changed.</summary>
        internal static bool SyncAppearing()
        {
            var page = CurrentPage;
            if (page == _shown)
                return false;
            _shown?.SendDisappearing();
            _shown = page;
            Application.Current?.MainPage?.SendAppearing();
            if (page != null)
            {
                page.SendAppearing();
                LayoutPage(page);
            }
            return true;
        }

        /// <summary>Lays the page out on the screen, so views get their sizes as on a phone.</summary>
        public static void LayoutPage(Page page)
        {
            void Enable(Element e)
            {
                if (e is VisualElement v)
                    v.IsPlatformEnabled = true;
                foreach (var child in e.LogicalChildren)
                    Enable(child);
            }
            Enable(page);
            // Its containers are on the screen too: an alert asked of the main page shows.
            for (var e = page.Parent; e != null; e = e.Parent)
                if (e is VisualElement v)
                    v.IsPlatformEnabled = true;
            page.Layout(new Rectangle(0, 0, Phone.ScreenWidth, Phone.ScreenHeight));
        }

        /// <summary>The screen as text: title, toolbar, tabs, the texts of the visible views, then any open dialog.</summary>
        public static string Text() => Collect().Text.ToString();

        static Context Collect()
        {
            var c = new Context();
            var page = CurrentPage;
            if (page == null)
            {
                c.Line(0, "(no page)");
                return c;
            }
            LayoutPage(page);
            c.Line(0, $"== {page.Title ?? page.GetType().Name} ==");
            var toolbar = new List<string>();
            for (Element e = page; e != null; e = e.Parent)
            {
                if (e is Page p)
                    foreach (var item in p.ToolbarItems)
                    {
                        var name = item.Text ?? item.AutomationId;
                        toolbar.Add(name);
                        c.Tappables.Add(new Target { Names = new[] { name }, Element = item, Tap = () => { ((IMenuItemController)item).Activate(); return true; } });
                    }
                if (e is FlyoutPage f && !f.IsPresented && f.Flyout != null)
                {
                    toolbar.Insert(0, "Menu");
                    c.Tappables.Add(new Target { Names = new[] { "Menu" }, Element = f, Tap = () => f.IsPresented = true });
                }
                if (e is TabbedPage t)
                    Tabs(c, t.Children.Select(x => (x.Title, x == t.CurrentPage, (Action)(() => t.CurrentPage = x))));
                if (e is Shell s && s.CurrentItem?.Items.Count > 1)
                    Tabs(c, s.CurrentItem.Items.Select(x => (x.Title, x == s.CurrentItem.CurrentItem, (Action)(() => s.CurrentItem.CurrentItem = x))));
            }
            if (toolbar.Count > 0)
                c.Line(0, "[toolbar] " + string.Join(" | ", toolbar));
            // Every visible view goes into the text, including ones laid out below the bottom of
            // the screen; on a phone those show only after scrolling.
            Walk(page, 0, c);
            var dialog = OpenDialog;
            if (dialog != null)
            {
                c.Line(0, $"[{(dialog.Message == null ? "action sheet" : "alert")}] {dialog.Title}");
                if (!string.IsNullOrEmpty(dialog.Message))
                    c.Line(1, dialog.Message);
                c.Line(1, string.Concat(dialog.Buttons.Select(b => $"[{b}] ")).TrimEnd());
            }
            return c;
        }

        static void Tabs(Context c, IEnumerable<(string Title, bool Current, Action Select)> tabs)
        {
            var names = new List<string>();
            foreach (var tab in tabs)
            {
                names.Add(tab.Current ? tab.Title + "*" : tab.Title);
                c.Tappables.Add(new Target { Names = new[] { tab.Title }, Tap = () => { tab.Select(); return true; } });
            }
            c.Line(0, "[tabs] " + string.Join(" | ", names));
        }

        static string Field(string name, string value) => $"[{name}: {value}]";

        static void AddField(Context c, Element e, string[] names, Action<string> set, string shown = null)
        {
            var target = new Target { Names = names.Concat(new[] { e.AutomationId, c.LastLabel }).Where(n => !string.IsNullOrEmpty(n)).ToArray(), Element = e, Set = set };
            // A field with no name of its own is found by the value it shows, or, after every name, by
            // the text that follows it in its row (the next label, before another field).
            c.Unnamed = names.Append(e.AutomationId).All(string.IsNullOrEmpty) ? target : null;
            if (target.Names.Length == 0 && !string.IsNullOrEmpty(shown))
                target.Names = new[] { shown };
            c.Fields.Add(target);
        }

        static void Walk(Element e, int depth, Context c)
        {
            if (e is VisualElement visual && !visual.IsVisible)
                return;
            switch (e)
            {
                case Label l:
                    var text = l.Text ?? l.FormattedText?.ToString();
                    if (!string.IsNullOrWhiteSpace(text))
                    {
                        c.Line(depth, text);
                        c.Tappables.Add(new Target { Names = new[] { text }, Element = l, Tap = () => Activate(l, c) });
                        c.LastLabel = text.Trim();
                        if (c.Unnamed != null)
                            c.Unnamed.Row = new[] { c.LastLabel };
                        c.Unnamed = null;
                    }
                    foreach (var span in l.FormattedText?.Spans ?? Enumerable.Empty<Span>())
                        if (span.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer link)
                            c.Tappables.Add(new Target { Names = new[] { span.Text }, Element = l, Tap = () => { link.SendTapped(l); return true; } });
                    return;
                case Image img when img.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                    // A tappable image shows as [image], or [its automation id].
                    c.Line(depth, $"[{img.AutomationId ?? "image"}]");
                    c.Tappables.Add(new Target { Names = new[] { img.AutomationId ?? "image" }, Element = img, Tap = () => Activate(img, c) });
                    return;
                case Button b:
                    c.Line(depth, $"[{b.Text}]" + (b.IsEnabled ? "" : " (disabled)"));
                    c.Tappables.Add(new Target { Names = new[] { b.Text, b.AutomationId }, Element = b, Tap = () => Activate(b, c) });
                    return;
                case Entry en:
                    c.Line(depth, Field(en.Placeholder ?? c.LastLabel, en.IsPassword ? new string('*', en.Text?.Length ?? 0) : en.Text));
                    AddField(c, en, new[] { en.Placeholder }, v => en.Text = v);
                    return;
                case Editor ed:
                    c.Line(depth, Field(ed.Placeholder ?? c.LastLabel, ed.Text));
                    AddField(c, ed, new[] { ed.Placeholder }, v => ed.Text = v);
                    return;
                case SearchBar sb:
                    c.Line(depth, Field(sb.Placeholder ?? c.LastLabel, sb.Text));
                    AddField(c, sb, new[] { sb.Placeholder }, v => sb.Text = v);
                    return;
                case Picker p:
                    var item = p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? p.Items[p.SelectedIndex] : null;
                    c.Line(depth, Field(p.Title ?? c.LastLabel, item));
                    AddField(c, p, new[] { p.Title }, v => p.SelectedIndex = p.Items.IndexOf(p.Items.FirstOrDefault(i => Matches(i, v, true)) ?? v), item);
                    return;
                case DatePicker dp:
                    c.Line(depth, Field(c.LastLabel, dp.Date.ToString(dp.Format)));
                    AddField(c, dp, new string[0], v => dp.Date = DateTime.Parse(v), dp.Date.ToString(dp.Format));
                    return;
                case CheckBox cb:
                    c.Line(depth, (cb.IsChecked ? "[x] " : "[ ] ") + c.LastLabel);
                    AddField(c, cb, new string[0], v => cb.IsChecked = bool.Parse(v));
                    return;
                case Switch sw:
                    c.Line(depth, (sw.IsToggled ? "[on] " : "[off] ") + c.LastLabel);
                    AddField(c, sw, new string[0], v => sw.IsToggled = bool.Parse(v));
                    return;
                case ActivityIndicator ai:
                    if (ai.IsRunning)
                        c.Line(depth, "(busy)");
                    return;
                case ListView lv:
                    WalkList(lv, depth, c);
                    return;
                case ItemsView iv:
                    WalkItems(iv, depth, c);
                    return;
                case TableView tv:
                    var model = ((ITableViewController)tv).Model;
                    foreach (var section in tv.Root)
                    {
                        if (!string.IsNullOrEmpty(section.Title))
                            c.Line(depth, section.Title);
                        foreach (var cell in section)
                            WalkCell(cell, depth + 1, c, () => model.RowSelected(cell));
                    }
                    return;
            }
            foreach (var child in e.LogicalChildren.ToList())
                Walk(child, depth, c);
        }

        static void WalkList(ListView lv, int depth, Context c)
        {
            if (lv.Header is Element header)
                Walk(header, depth, c);
            var items = (ITemplatedItemsList<Cell>)lv.TemplatedItems;
            if (lv.IsGroupingEnabled)
                for (int g = 0; g < items.Count; g++)
                {
                    WalkCell(items[g], depth, c, () => { });
                    var group = items.GetGroup(g);
                    // Up to MaxListItems rows of each group are made and shown, whatever the
                    // screen height, while an Android list creates only the rows that scroll into
                    // view.
                    for (int i = 0; i < group.Count && i < MaxListItems; i++)
                    {
                        var cell = group[i];
                        int gi = g, ii = i;
                        WalkCell(cell, depth + 1, c, () => lv.NotifyRowTapped(gi, ii, cell));
                    }
                }
            else
                for (int i = 0; i < items.Count && i < MaxListItems; i++)
                {
                    var cell = items[i];
                    int ii = i;
                    WalkCell(cell, depth + 1, c, () => lv.NotifyRowTapped(ii, cell));
                }
            if (lv.Footer is Element footer)
                Walk(footer, depth, c);
        }

        static void WalkCell(Cell cell, int depth, Context c, Action tap)
        {
            c.ItemTaps[cell] = tap;
            switch (cell)
            {
                case TextCell tc:
                    var text = string.IsNullOrEmpty(tc.Detail) ? tc.Text : $"{tc.Text} · {tc.Detail}";
                    if (!string.IsNullOrEmpty(text))
                        c.Line(depth, "- " + text);
                    c.Tappables.Add(new Target { Names = new[] { tc.Text, tc.Detail }, Element = cell, Tap = () => Activate(cell, c) });
                    break;
                case EntryCell ec:
                    c.Line(depth, Field(ec.Label ?? ec.Placeholder, ec.Text));
                    c.LastLabel = null;
                    AddField(c, ec, new[] { ec.Label, ec.Placeholder }, v => ec.Text = v);
                    break;
                case SwitchCell sc:
                    c.Line(depth, (sc.On ? "[on] " : "[off] ") + sc.Text);
                    c.LastLabel = null;
                    AddField(c, sc, new[] { sc.Text }, v => sc.On = bool.Parse(v));
                    break;
                case ViewCell vc when vc.View != null:
                    c.Line(depth, "-");
                    Walk(vc.View, depth + 1, c);
                    break;
            }
        }

        static void WalkItems(ItemsView iv, int depth, Context c)
        {
            if (iv is StructuredItemsView structured && structured.Header is Element header)
                Walk(header, depth, c);
            var source = iv.ItemsSource?.Cast<object>();
            if (iv is GroupableItemsView groupable && groupable.IsGrouped && source != null)
                source = source.SelectMany(g => (g as IEnumerable ?? new object[0]).Cast<object>());
            if (iv is CarouselView carousel && carousel.CurrentItem != null)
                source = new[] { carousel.CurrentItem };
            var items = source?.Take(MaxListItems).ToList() ?? new List<object>();
            if (items.Count == 0)
            {
                if (iv.EmptyView is string empty)
                    c.Line(depth, empty);
                else if (iv.EmptyView is Element emptyView)
                    Walk(emptyView, depth, c);
            }
            foreach (var item in items)
            {
                var view = Realize(iv, item);
                c.ItemTaps[view] = () => Select(iv, item);
                c.Line(depth + 1, "-");
                Walk(view, depth + 2, c);
            }
            if (iv is StructuredItemsView withFooter && withFooter.Footer is Element footer)
                Walk(footer, depth, c);
        }

        /// <summary>The view an items view shows for an item, made once from its ItemTemplate.</summary>
        static View Realize(ItemsView iv, object item)
        {
            var views = Realized.GetOrCreateValue(iv);
            var key = item ?? views;
            if (views.TryGetValue(key, out var view))
                return view;
            var template = iv.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, iv) : iv.ItemTemplate;
            var content = template?.CreateContent();
            view = content as View ?? (content as ViewCell)?.View ?? new Label { Text = item?.ToString() };
            view.BindingContext = item;
            view.Parent = iv;
            views[key] = view;
            return view;
        }

        static void Select(ItemsView iv, object item)
        {
            if (!(iv is SelectableItemsView selectable))
                return;
            if (selectable.SelectionMode == SelectionMode.Single)
                selectable.SelectedItem = item;
            else if (selectable.SelectionMode == SelectionMode.Multiple && !selectable.SelectedItems.Contains(item))
                selectable.SelectedItems.Add(item);
        }

        /// <summary>A touch on the element: the nearest button, tap gestures (all of a view's) or list item at or above it.</summary>
        static bool Activate(Element element, Context c)
        {
            for (var e = element; e != null; e = e.Parent)
            {
                if (e is Button b)
                {
                    if (!b.IsEnabled)
                        return false;
                    b.SendClicked();
                    return true;
                }
                if (e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().ToList() is var taps && taps.Count > 0)
                {
                    // Each tap recognizer fires once, whatever its NumberOfTapsRequired; on a
                    // phone, a recognizer that needs two taps fires only on a double tap.
                    taps.ForEach(tap => tap.SendTapped(v));
                    return true;
                }
                if (c.ItemTaps.TryGetValue(e, out var itemTap))
                {
                    itemTap();
                    return true;
                }
            }
            return false;
        }

        static bool Matches(string name, string wanted, bool exact) =>
            !string.IsNullOrEmpty(name) && (exact
                ? string.Equals(name.Trim(), wanted.Trim(), StringComparison.OrdinalIgnoreCase)
                : name.IndexOf(wanted.Trim(), StringComparison.OrdinalIgnoreCase) >= 0);

        static IEnumerable<Target> Find(List<Target> targets, string wanted) =>
            targets.Where(t => t.Names.Any(n => Matches(n, wanted, true)))
                .Concat(targets.Where(t => t.Names.Any(n => Matches(n, wanted, false))))
                .Concat(targets.Where(t => t.Row.Any(n => Matches(n, wanted, true))));

        /// <summary>The first element showing the text (exact, else containing it), or null.</summary>
        public static Element Find(string text) => Find(Collect().Tappables, text).Select(t => t.Element).FirstOrDefault(e => e != null);

        /// <summary>Touches what shows the text: a dialog's button while one is open, else a toolbar item,
        /// tab, button, tapped label or list item. False when nothing with that text reacts.</summary>
        public static bool Tap(string text)
        {
            var dialog = OpenDialog;
            if (dialog != null)
            {
                var button = dialog.Buttons.FirstOrDefault(b => Matches(b, text, true)) ?? dialog.Buttons.FirstOrDefault(b => Matches(b, text, false));
                if (button == null)
                    return false;
                Answer(dialog, button);
                return true;
            }
            return Find(Collect().Tappables, text).Any(t => t.Tap());
        }

        /// <summary>Types into the field found by its placeholder, label, title or automation id
        /// (a picker takes the item shown, a check box or switch true/false); with done, then presses the
        /// keyboard's Return/Done in that entry (its Completed and ReturnCommand). False when not found.</summary>
        public static bool Type(string field, string text, bool done = false)
        {
            if (OpenDialog != null)
                return false;
            var target = Find(Collect().Fields, field).FirstOrDefault();
            if (target == null)
                return false;
            // The value is set directly, whatever the field's IsEnabled or IsReadOnly; on a phone,
            // a disabled or read-only field takes no typing.
            target.Set(text);
            if (done)
                (target.Element as Entry)?.SendCompleted();
            return true;
        }

        /// <summary>The back button: closes an open dialog (its cancel), else goes back from the top modal
        /// or the main page. False when nothing handled it (the app would leave the screen).</summary>
        public static bool Back()
        {
            var dialog = OpenDialog;
            if (dialog != null)
            {
                Answer(dialog, dialog.Cancel);
                return true;
            }
            var main = Application.Current?.MainPage;
            if (main == null)
                return false;
            var modals = main.Navigation.ModalStack;
            if (modals.Count == 0)
                return main.SendBackButtonPressed();
            if (!modals[modals.Count - 1].SendBackButtonPressed())
                main.Navigation.PopModalAsync();
            return true;
        }
    }
}
