// Plain stand-in for the phone's display: renders what is visible as text and numbers each
// element the user can act on. Runs on the UI loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Xamarin.Forms;

namespace Dortevel.Host
{
    /// <summary>One numbered element on the screen: what it is and what a tap does.</summary>
    sealed class Interactive
    {
        public object Element;
        public Action Tap;
    }

    sealed class Screen
    {
        /// <summary>Badges drawn on toolbar items (IToolbarItemBadgeService).</summary>
        public static readonly ConditionalWeakTable<ToolbarItem, string> Badges = new ConditionalWeakTable<ToolbarItem, string>();

        readonly StringBuilder sb = new StringBuilder();
        public readonly List<Interactive> Items = new List<Interactive>();
        // Template content made for the items of list views, kept so it keeps its state between renders.
        readonly ConditionalWeakTable<object, Dictionary<object, object>> made = new ConditionalWeakTable<object, Dictionary<object, object>>();
        readonly ConditionalWeakTable<object, object> lastSource = new ConditionalWeakTable<object, object>();

        public string Begin()
        {
            sb.Clear();
            Items.Clear();
            return null;
        }

        public string Text => sb.ToString();

        public void Line(string text) => sb.AppendLine(text);

        int Add(object element, Action tap)
        {
            Items.Add(new Interactive { Element = element, Tap = tap });
            return Items.Count;
        }

        public void Heading(Page page, string heading)
        {
            var title = string.IsNullOrEmpty(page.Title) ? "" : page.Title + " ";
            Line($"{heading} {title}({page.GetType().Name})");
        }

        public void Page(Page page, string heading)
        {
            Heading(page, heading);
            if (page is ContentPage cp && cp.Content != null)
                Walk(cp.Content, false);
            else if (!(page is ContentPage))
                foreach (var child in ((IElementController)page).LogicalChildren.OfType<View>())
                    Walk(child, false);
            ToolbarItems(page);
        }

        void ToolbarItems(Page page)
        {
            var items = page.ToolbarItems.Where(t => !string.IsNullOrEmpty(t.Text) || t.IconImageSource != null).ToList();
            if (items.Count == 0) return;
            Line("toolbar: " + string.Join("  ", items.Select(t =>
                $"[{Add(t, () => ((IMenuItemController)t).Activate())}] {(string.IsNullOrEmpty(t.Text) ? Describe(t.IconImageSource) : t.Text)}{(Badges.TryGetValue(t, out var badge) && !string.IsNullOrEmpty(badge) ? $" ({badge})" : "")}")));
        }

        public void Tabs(string heading, IEnumerable<BaseShellItem> tabs, BaseShellItem current, Action<BaseShellItem> select)
        {
            var list = tabs.Where(t => t.IsVisible).ToList();
            if (list.Count < 2) return;
            Line(heading + string.Join("  ", list.Select(t =>
                $"[{Add(t, () => select(t))}] {t.Title}{(t == current ? "*" : "")}")));
        }

        public void Menu(Shell shell, Action<Element> select)
        {
            Line("== menu");
            if (shell.FlyoutHeader is View header) Walk(header, false);
            foreach (IEnumerable group in shell.FlyoutItems)
                foreach (Element item in group)
                {
                    string title = item is BaseShellItem b ? b.Title : item is MenuItem m ? m.Text : item.ToString();
                    Line($"[{Add(item, () => select(item))}] {title}");
                }
            if (shell.FlyoutFooter is View footer) Walk(footer, false);
        }

        static IEnumerable<TapGestureRecognizer> Taps(View v) => v.GestureRecognizers.OfType<TapGestureRecognizer>();

        /// <summary>Renders a view; inside a tappable parent only the interactive elements are printed.</summary>
        public void Walk(View view, bool insideTap)
        {
            if (view == null || !view.IsVisible) return;
            var taps = Taps(view).ToList();
            Action tapAction = taps.Count == 0 ? null : () => { foreach (var t in taps) t.SendTapped(view); };
            string disabled = view.IsEnabled ? "" : " (disabled)";

            switch (view)
            {
                case Label label:
                    var text = LabelText(label);
                    if (tapAction != null) Line($"[{Add(label, tapAction)}] tap: {text}");
                    else if (!insideTap && !string.IsNullOrWhiteSpace(text)) Line(text);
                    if (label.FormattedText != null)
                        foreach (var span in label.FormattedText.Spans)
                        {
                            var spanTaps = span.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                            if (spanTaps.Count > 0)
                                Line($"[{Add(span, () => { foreach (var t in spanTaps) t.SendTapped(label); })}] link: {span.Text}");
                        }
                    return;
                case Button button:
                    Line($"[{Add(button, button.SendClicked)}] button: {button.Text}{disabled}");
                    return;
                case ImageButton ib:
                    Line($"[{Add(ib, ib.SendClicked)}] image button: {Describe(ib)}{disabled}");
                    return;
                // An entry is numbered but gets no tap action, so "tap" on it reports nothing to
                // tap; unlike an entry on a device, it never takes focus or brings up a keyboard,
                // and its text changes only through the "type" command.
                case Entry entry:
                    Line($"[{Add(entry, null)}] entry{(entry.IsPassword ? " (password)" : "")}: \"{Mask(entry.Text, entry.IsPassword)}\"{Hint(entry.Placeholder)}{disabled}");
                    return;
                case Editor editor:
                    Line($"[{Add(editor, null)}] editor: \"{editor.Text}\"{Hint(editor.Placeholder)}{disabled}");
                    return;
                case SearchBar search:
                    Line($"[{Add(search, search.OnSearchButtonPressed)}] search: \"{search.Text}\"{Hint(search.Placeholder)}");
                    return;
                case Switch sw:
                    Line($"[{Add(sw, () => sw.IsToggled = !sw.IsToggled)}] switch: {(sw.IsToggled ? "on" : "off")}{disabled}");
                    return;
                case CheckBox cb:
                    Line($"[{Add(cb, () => cb.IsChecked = !cb.IsChecked)}] checkbox: {(cb.IsChecked ? "checked" : "unchecked")}{disabled}");
                    return;
                case Picker picker:
                    Line($"[{Add(picker, null)}] picker {picker.Title}: {(picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "(none)")} (options: {string.Join(" | ", picker.Items)}){disabled}");
                    return;
                case DatePicker dp:
                    Line($"[{Add(dp, null)}] date: {dp.Date:yyyy-MM-dd}{disabled}");
                    return;
                // Unlike a device's spinning indicator, an activity indicator shows only as a
                // "(loading...)" line while it runs, and not at all inside a tappable parent.
                case ActivityIndicator ai:
                    if (ai.IsRunning && !insideTap) Line("(loading...)");
                    return;
                // A web view never loads or displays its page here, unlike the platform WebView:
                // only its URL, or the first 117 characters of its HTML, is printed.
                case WebView web:
                    if (!insideTap) Line("web view: " + (web.Source is UrlWebViewSource u ? u.Url : web.Source is HtmlWebViewSource h ? "html " + Short(h.Html) : ""));
                    return;
                case ListView lv:
                    ListView(lv);
                    return;
                case TableView tv:
                    foreach (var section in tv.Root)
                    {
                        if (!string.IsNullOrEmpty(section.Title)) Line(section.Title);
                        foreach (var cell in section) Cell(cell, () => CellTapped(cell));
                    }
                    return;
                case ItemsView iv:
                    ItemsView(iv);
                    return;
                // A map shows only its pins' label and address, one line each; unlike the platform
                // map, it draws no tiles, position or zoom.
                case Xamarin.Forms.Maps.Map map:
                    foreach (var pin in map.Pins) Line($"pin: {pin.Label} | {pin.Address}");
                    return;
            }

            if (tapAction != null)
            {
                Line($"[{Add(view, tapAction)}] tap: {Summary(view)}");
                insideTap = true;
            }
            else if (view is Image || view.GetType().Name.Contains("Image"))
            {
                // A picture: named by its source file (or address), when it has one.
                var name = Describe(view);
                if (!insideTap && name != view.GetType().Name) Line("image: " + name);
                return;
            }

            // Other item views (package stand-ins): any view with ItemsSource and ItemTemplate.
            var type = view.GetType();
            if (type.GetProperty("ItemsSource")?.GetValue(view) is IEnumerable source && type.GetProperty("ItemTemplate")?.GetValue(view) is DataTemplate itemTemplate)
                foreach (var item in source)
                {
                    Line("- item:");
                    var made = Made(view, item, item, itemTemplate);
                    if (made != null) Walk(made, insideTap);
                }

            foreach (var child in ((IElementController)view).LogicalChildren.OfType<View>())
                Walk(child, insideTap);
        }

        void ListView(ListView lv)
        {
            if (lv.Header is View header) Walk(header, false);
            var items = ((ITemplatedItemsView<Cell>)lv).TemplatedItems;
            for (int i = 0; i < items.Count; i++)
            {
                var cell = items[i];
                int index = i;
                Cell(cell, () => lv.NotifyRowTapped(index, cell));
            }
            if (lv.Footer is View footer) Walk(footer, false);
        }

        void Cell(Cell cell, Action tap)
        {
            switch (cell)
            {
                case ViewCell vc:
                    Line($"- [{Add(cell, tap)}] item:");
                    Walk(vc.View, false);
                    break;
                case TextCell tc:
                    Line($"- [{Add(cell, tap)}] item: {tc.Text} {tc.Detail}");
                    break;
                case SwitchCell sc:
                    Line($"- [{Add(cell, () => sc.On = !sc.On)}] switch {sc.Text}: {(sc.On ? "on" : "off")}");
                    break;
                case EntryCell ec:
                    Line($"- [{Add(ec, null)}] entry {ec.Label}: \"{ec.Text}\"{Hint(ec.Placeholder)}");
                    break;
            }
        }

        static void CellTapped(Cell cell) =>
            typeof(Cell).GetMethod("OnTapped", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)?.Invoke(cell, null);

        void ItemsView(ItemsView iv)
        {
            if (iv is StructuredItemsView siv && siv.Header != null)
                Walk(Made(iv, "#header", siv.Header, siv.HeaderTemplate), false);
            var items = iv.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            if (items.Count == 0 && iv.EmptyView != null)
                Walk(Made(iv, "#empty", iv.EmptyView, iv.EmptyViewTemplate), false);
            foreach (var item in items)
            {
                var view = Made(iv, item, item, iv.ItemTemplate);
                if (iv is SelectableItemsView sel && sel.SelectionMode != SelectionMode.None)
                    Line($"- [{Add(view, () => sel.SelectedItem = item)}] item{(Equals(sel.SelectedItem, item) ? " (selected)" : "")}:");
                else if (iv is Xamarin.Forms.CarouselView cv)
                    Line($"- item {items.IndexOf(item) + 1}/{items.Count}{(cv.Position == items.IndexOf(item) ? " (current)" : "")}:");
                else
                    Line("- item:");
                Walk(view, false);
            }
            if (iv is StructuredItemsView f && f.Footer != null)
                Walk(Made(iv, "#footer", f.Footer, f.FooterTemplate), false);
        }

        /// <summary>The view for one item of a list: the item itself when it is a view, else its template's content bound to it.</summary>
        View Made(View owner, object key, object item, DataTemplate template)
        {
            if (item is View v) return v;
            var itemsSource = owner.GetType().GetProperty("ItemsSource")?.GetValue(owner) ?? "none";
            if (!lastSource.TryGetValue(owner, out var src) || !ReferenceEquals(src, itemsSource))
            {
                made.Remove(owner);
                lastSource.AddOrUpdate(owner, itemsSource);
            }
            var cache = made.GetOrCreateValue(owner);
            if (cache.TryGetValue(key, out var existing)) return (View)existing;
            View view;
            if (template is DataTemplateSelector selector) template = selector.SelectTemplate(item, owner);
            if (template == null)
                view = new Label { Text = item?.ToString() };
            else
            {
                var content = template.CreateContent();
                if (content is ViewCell cell) view = cell.View;
                else if (content is View v2) view = v2;
                else
                {
                    // Not a view (e.g. a map pin): show its label and address.
                    if (content is BindableObject bo) bo.BindingContext = item;
                    var type = content.GetType();
                    var text = string.Join(" ", new[] { "Label", "Text", "Address" }.Select(n => type.GetProperty(n)?.GetValue(content) as string).Where(t => !string.IsNullOrEmpty(t)));
                    view = new Label { Text = $"{type.Name.ToLowerInvariant()}: {text}" };
                }
            }
            view.BindingContext = item;
            view.Parent = owner;
            cache[key] = view;
            return view;
        }

        public static string LabelText(Label label)
        {
            if (label.FormattedText != null)
                return string.Concat(label.FormattedText.Spans.Select(s => s.Text));
            return label.Text ?? "";
        }

        /// <summary>The texts inside a view, joined, for a tappable container's line.</summary>
        static string Summary(View view)
        {
            var parts = new List<string>();
            void Collect(Element e)
            {
                if (e is VisualElement ve && !ve.IsVisible) return;
                switch (e)
                {
                    case Label l: var t = LabelText(l); if (!string.IsNullOrWhiteSpace(t)) parts.Add(t.Trim()); return;
                    case Button b: parts.Add(b.Text); return;
                    case ImageButton ib: parts.Add(Describe(ib)); return;
                }
                if (e is View v && (v is Image || v.GetType().Name.Contains("Image")))
                {
                    parts.Add("image " + Describe(v));
                    return;
                }
                foreach (var c in ((IElementController)e).LogicalChildren) Collect(c);
            }
            Collect(view);
            var summary = Short(string.Join(" | ", parts.Where(p => !string.IsNullOrWhiteSpace(p))));
            return summary.Length > 0 ? summary : "(" + view.GetType().Name + ")";
        }

        /// <summary>A view's name for the reader: its AutomationId, else the file name of its image source.</summary>
        public static string Describe(object element)
        {
            if (element is Element e && !string.IsNullOrEmpty(e.AutomationId)) return e.AutomationId;
            var source = element is ImageSource s ? s : element?.GetType().GetProperty("Source")?.GetValue(element);
            switch (source)
            {
                case FileImageSource f: return f.File;
                case UriImageSource u: return u.Uri?.ToString();
                case FontImageSource fi: return fi.Glyph;
                case null: return element?.GetType().Name;
                default: return source.ToString();
            }
        }

        static string Hint(string placeholder) => string.IsNullOrEmpty(placeholder) ? "" : $" ({placeholder})";
        static string Mask(string text, bool password) => password ? new string('*', text?.Length ?? 0) : text;
        static string Short(string s) => s == null ? "" : s.Length > 120 ? s.Substring(0, 117) + "..." : s;
    }
}
