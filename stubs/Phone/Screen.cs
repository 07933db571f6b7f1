// Stands in for the phone's renderers and display: draws the page on show as lines of text (every visible
// label, button, entry, image, list row, carousel item, map, barcode...) and numbers each thing a person
// can act on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using Lottie.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using ZXing;
using ZXing.Common;
using ZXing.Net.Mobile.Forms;

namespace Handset
{
    /// <summary>Something on the screen a person can act on.</summary>
    public sealed class Target
    {
        /// <summary>The number shown as [n].</summary>
        public int Number { get; internal set; }

        /// <summary>button, entry, search, date, picker, switch, gesture, row, item, carousel, refresh, tab, toolbar or pin.</summary>
        public string Kind { get; internal set; }

        /// <summary>Its shown text, which commands match.</summary>
        public string Text { get; internal set; }

        /// <summary>The view, cell, page (tab), toolbar item or pin.</summary>
        public object Element { get; internal set; }

        /// <summary>The list, tabbed page or items view a row, tab or item belongs to.</summary>
        public object Owner { get; internal set; }

        /// <summary>A row's index, an item's data.</summary>
        internal int Index;
        /// <summary>
        /// Turns the page on show into lines of text, top to bottom, and numbers the things a
        /// person can act on in the order it meets them. It also records the list, tabbed page or
        /// items view that each row, tab or item belongs to. Item views are made once and kept in
        /// the table the caller passes, so they last from one drawing to the next.
        /// </summary>
        internal object Item;
    }

    sealed class Drawing
    {
        public readonly List<string> Lines = new List<string>();
        public readonly List<Target> Targets = new List<Target>();
        public readonly List<Map> Maps = new List<Map>();
        readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> itemViews;

        Drawing(ConditionalWeakTable<ItemsView, Dictionary<object, View>> itemViews) { this.itemViews = itemViews; }

        public string Text => string.Join("\n", Lines) + "\n";

        public static Drawing Draw(Page page, string heading, ConditionalWeakTable<ItemsView, Dictionary<object, View>> itemViews)
        {
            var screen = new Drawing(itemViews);
            screen.Lines.Add($"=== {heading} ===");
            screen.DrawPage(page, screen.Lines);
            return screen;
        }

        /// <summary>What a renderer does first: tells Xamarin.Forms the views are on the platform, so they measure and lay out.</summary>
        public static void Enable(Element element)
        {
            if (element is VisualElement visual) visual.IsPlatformEnabled = true;
            foreach (var child in ((IElementController)element).LogicalChildren) Enable(child);
            if (element is Page page && NavigationPage.GetTitleView(page) is View title) Enable(title);
        }

        void DrawPage(Page page, List<string> o)
        {
            switch (page)
            {
                case NavigationPage nav:
                    var current = nav.CurrentPage;
                    if (current == null) return;
                    if (NavigationPage.GetHasNavigationBar(current)) NavigationBar(nav, current, o);
                    DrawPage(current, o);
                    break;
                case TabbedPage tabs:
                    if (tabs.CurrentPage != null) DrawPage(tabs.CurrentPage, o);
                    var line = new StringBuilder("tabs:");
                    foreach (var child in tabs.Children)
                        line.Append($" {Mark(Add("tab", child, child.Title, tabs))} {child.Title}{(child == tabs.CurrentPage ? "*" : "")} ");
                    o.Add(line.ToString().TrimEnd());
                    break;
                default:
                    foreach (var child in ((IElementController)page).LogicalChildren) Visit(child, o);
                    break;
            }
        }

        void NavigationBar(NavigationPage nav, Page page, List<string> o)
        {
            var bar = new StringBuilder("==");
            if (nav.StackDepth > 1 && NavigationPage.GetHasBackButton(page)) bar.Append(" <");
            var title = page.Title;
            if (NavigationPage.GetTitleView(page) is View titleView)
            {
                var lines = new List<string>();
                Visit(titleView, lines);
                title = string.Join(" ", lines.Select(l => l.Trim()));
            }
            bar.Append($" {title} ==");
            foreach (var item in page.ToolbarItems)
            {
                var shown = string.IsNullOrEmpty(item.Text) ? Source(item.IconImageSource) : item.Text;
                bar.Append($" {Mark(Add("toolbar", item, shown))} {shown}");
            }
            o.Add(bar.ToString());
        }

        void Visit(Element element, List<string> o)
        {
            if (element is VisualElement visual && !visual.IsVisible) return;
            // Only tap and swipe recognizers make a target here; a view with just pan, pinch or
            // drag recognizers is drawn as plain content.
            if (element is View view && view.GestureRecognizers.Any(g => g is TapGestureRecognizer || g is SwipeGestureRecognizer))
            {
                var target = Add("gesture", view, null);
                var inner = new List<string>();
                Draw(view, inner);
                Finish(target, null, inner, o);
                return;
            }
            Draw(element, o);
        }

        void Draw(Element element, List<string> o)
        {
            switch (element)
            {
                case ZXingBarcodeImageView barcode:
                    Barcode(barcode, o);
                    break;
                case Label label:
                    var text = label.FormattedText?.ToString() ?? label.Text;
                    if (!string.IsNullOrEmpty(text)) o.AddRange(Transform(text, label.TextTransform).Split('\n'));
                    break;
                case Button button:
                    Control("button", button, $"<{Transform(button.Text, button.TextTransform)}>", button.Text, o);
                    break;
                case ImageButton imageButton:
                    Control("button", imageButton, $"<{Source(imageButton.Source)}>", Source(imageButton.Source), o);
                    break;
                case Entry entry:
                    Control("entry", entry, Field(entry.Placeholder, entry.Text, entry.IsPassword), Name(entry.Placeholder, o, "entry"), o);
                    break;
                case Editor editor:
                    Control("entry", editor, Field(editor.Placeholder, editor.Text, false), Name(editor.Placeholder, o, "editor"), o);
                    break;
                case SearchBar search:
                    Control("search", search, "search " + Field(search.Placeholder, search.Text, false), Name(search.Placeholder, o, "search"), o);
                    break;
                case DatePicker date:
                    Control("date", date, $"date: {date.Date:yyyy-MM-dd}", Name(null, o, "date"), o);
                    break;
                case Picker picker:
                    Control("picker", picker, $"{picker.Title}: {(picker.SelectedIndex >= 0 ? picker.Items[picker.SelectedIndex] : "____")}", Name(picker.Title, o, "picker"), o);
                    break;
                case Switch toggle:
                    Control("switch", toggle, "switch: " + (toggle.IsToggled ? "on" : "off"), Name(null, o, "switch"), o);
                    break;
                case ActivityIndicator busy:
                    if (busy.IsRunning) o.Add("(busy...)");
                    break;
                case Image image:
                    if (Source(image.Source) is string source) o.Add($"(image {source})");
                    break;
                case AnimationView animation:
                    o.Add($"(animation {animation.Animation})");
                    break;
                case Map map:
                    Maps.Add(map);
                    var region = map.VisibleRegion;
                    o.Add(region == null ? "map" : $"map: {region.Center.Latitude:0.####},{region.Center.Longitude:0.####} radius {region.Radius.Kilometers:0.#} km");
                    foreach (var pin in map.Pins) o.Add($"{Mark(Add("pin", pin, pin.Label))} pin: {pin.Label}");
                    break;
                case ListView list:
                    ListRows(list, o);
                    break;
                case CarouselView carousel:
                    var tiles = Items(carousel);
                    var tile = Add("carousel", carousel, "carousel");
                    var shown = new List<string>();
                    // Only the item at Position is drawn, and none when Position is out of range,
                    // such as -1 or any position with an empty source.
                    if (carousel.Position >= 0 && carousel.Position < tiles.Count) Visit(ItemView(carousel, tiles[carousel.Position]), shown);
                    Finish(tile, $"carousel position {carousel.Position} of {tiles.Count}", shown, o);
                    break;
                case ItemsView items:
                    foreach (var item in Items(items))
                    {
                        var row = Add("item", null, null, items);
                        row.Item = item;
                        row.Element = ItemView(items, item);
                        var inner = new List<string>();
                        Visit((View)row.Element, inner);
                        Finish(row, null, inner, o);
                    }
                    break;
                case IndicatorView dots:
                    o.Add(string.Join(" ", Enumerable.Range(0, dots.Count).Select(i => i == dots.Position ? "●" : "○")));
                    break;
                case RefreshView refresh:
                    o.Add($"{Mark(Add("refresh", refresh, "refresh"))} (pull to refresh{(refresh.IsRefreshing ? ": refreshing" : "")})");
                    if (refresh.Content != null) Visit(refresh.Content, o);
                    break;
                default:
                    foreach (var child in ((IElementController)element).LogicalChildren) Visit(child, o);
                    break;
            }
        }

        void ListRows(ListView list, List<string> o)
        {
            var controller = (IListViewController)list;
            if (controller.HeaderElement != null) Visit(controller.HeaderElement, o);
            if (list.IsPullToRefreshEnabled)
                o.Add($"{Mark(Add("refresh", list, "refresh"))} (pull to refresh{(list.IsRefreshing ? ": refreshing" : "")})");
            var rows = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            for (int i = 0; i < rows.Count; i++)
            {
                var cell = rows[i];
                var row = Add("row", cell, null, list);
                row.Index = i;
                var inner = new List<string>();
                switch (cell)
                {
                    case ViewCell viewCell when viewCell.View != null:
                        Arrange(viewCell.View);
                        Visit(viewCell.View, inner);
                        break;
                    case TextCell textCell:
                        if (textCell is ImageCell imageCell && Source(imageCell.ImageSource) is string image) inner.Add($"(image {image})");
                        inner.Add(textCell.Text);
                        if (!string.IsNullOrEmpty(textCell.Detail)) inner.Add(textCell.Detail);
                        break;
                    case SwitchCell switchCell:
                        inner.Add($"{switchCell.Text}: {(switchCell.On ? "on" : "off")}");
                        break;
                    case EntryCell entryCell:
                        inner.Add($"{entryCell.Label} {entryCell.Text}");
                        break;
                }
                // A ViewCell without a view, or a cell type not handled above, draws nothing and
                // gives back its number, so the next target takes that number; a real ListView
                // still shows a row for it.
                if (inner.Count == 0) Targets.Remove(row);
                else Finish(row, null, inner, o);
            }
            if (controller.FooterElement != null) Visit(controller.FooterElement, o);
        }

        static List<object> Items(ItemsView items) => items.ItemsSource?.Cast<object>().ToList() ?? new List<object>();

        /// <summary>An item's view from the items view's template, made once per item as a renderer does.</summary>
        View ItemView(ItemsView items, object item)
        {
            var views = itemViews.GetOrCreateValue(items);
            if (!views.TryGetValue(item, out var view))
            {
                var template = items.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, items) : items.ItemTemplate;
                view = template?.CreateContent() as View ?? new Label { Text = item?.ToString() };
                view.BindingContext = item;
                // Views are kept as long as the items view lives and are never recycled as a
                // phone's list is; items that are Equal share one view, which is added as a child
                // only once.
                items.AddLogicalChild(view);
                views[item] = view;
            }
            Arrange(view);
            return view;
        }

        /// <summary>Lays out a row or item at the screen's width, as a list renderer does.</summary>
        static void Arrange(View view)
        {
            Enable(view);
            var size = view.Measure(Platform.Width, double.PositiveInfinity, MeasureFlags.IncludeMargins).Request;
            // Every row and item is laid out 360 units wide, whatever the width of its list, where
            // a real list renderer uses the list's own width.
            view.Layout(new Rectangle(0, 0, Platform.Width, size.Height));
        }

        void Barcode(ZXingBarcodeImageView barcode, List<string> o)
        {
            if (string.IsNullOrEmpty(barcode.BarcodeValue)) return;
            BitMatrix bits;
            try
            {
                // The smallest drawing: one module a dot, no margin; each character shows two modules (or rows).
                var writer = new BarcodeWriterGeneric { Format = barcode.BarcodeFormat, Options = new EncodingOptions { Width = 1, Height = 1, Margin = 0 } };
                bits = writer.Encode(barcode.BarcodeValue);
            }
            catch (Exception e)
            {
                o.Add($"(barcode {barcode.BarcodeFormat} {barcode.BarcodeValue}: {e.Message})");
                return;
            }
            // Each character shows two modules. In a one-row code, a dark module followed by a
            // light one gives index 2, '▌'. In a two-dimensional code, a dark module above a light
            // one gives '▀'. A missing last module counts as light.
            const string halves = " ▐▌█", stacked = " ▄▀█";
            if (bits.Height == 1)
            {
                var line = new StringBuilder();
                for (int x = 0; x < bits.Width; x += 2)
                    line.Append(halves[(bits[x, 0] ? 2 : 0) + (x + 1 < bits.Width && bits[x + 1, 0] ? 1 : 0)]);
                o.Add(line.ToString());
            }
            else
            {
                for (int y = 0; y < bits.Height; y += 2)
                {
                    var line = new StringBuilder();
                    for (int x = 0; x < bits.Width; x++)
                        line.Append(stacked[(bits[x, y] ? 2 : 0) + (y + 1 < bits.Height && bits[x, y + 1] ? 1 : 0)]);
                    o.Add(line.ToString());
                }
            }
            o.Add(barcode.BarcodeValue);
        }

        Target Add(string kind, object element, string text, object owner = null)
        {
            var target = new Target { Number = Targets.Count + 1, Kind = kind, Element = element, Text = text, Owner = owner };
            Targets.Add(target);
            return target;
        }

        static string Mark(Target target) => $"[{target.Number}]";

        void Control(string kind, VisualElement view, string shown, string text, List<string> o)
        {
            o.Add($"{Mark(Add(kind, view, text))} {shown}{(view.IsEnabled ? "" : " (disabled)")}");
        }

        /// <summary>A numbered group: the mark before its heading or first line, the rest indented under it.</summary>
        static void Finish(Target target, string heading, List<string> inner, List<string> o)
        {
            target.Text ??= Regex.Replace(string.Join(" ", inner.Select(l => l.Trim())), @"\[\d+\] ", "");
            var enabled = target.Element is VisualElement visual && !visual.IsEnabled ? " (disabled)" : "";
            if (heading == null && inner.Count == 0) heading = target.Element?.GetType().Name ?? target.Kind;
            if (heading != null) o.Add($"{Mark(target)} {heading}{enabled}");
            for (int i = 0; i < inner.Count; i++)
                o.Add(i == 0 && heading == null ? $"{Mark(target)} {inner[i].TrimStart()}{enabled}" : "    " + inner[i]);
        }

        /// <summary>A field's name: its placeholder, else the text just above it (its label, up to two lines).</summary>
        static string Name(string placeholder, List<string> o, string otherwise)
        {
            if (!string.IsNullOrEmpty(placeholder)) return placeholder;
            var above = o.Skip(o.FindLastIndex(l => l.TrimStart().StartsWith("[") || l.StartsWith("==")) + 1)
                .Select(l => l.Trim()).Where(l => l.Any(char.IsLetter) && !l.StartsWith("(image")).ToList();
            return above.Count == 0 ? otherwise : string.Join(" ", above.Skip(Math.Max(0, above.Count - 2)));
        }

        static string Field(string placeholder, string text, bool password)
        {
            var shown = string.IsNullOrEmpty(text) ? "____" : password ? new string('*', text.Length) : text.Replace("\n", " / ");
            return string.IsNullOrEmpty(placeholder) ? shown : $"{placeholder}: {shown}";
        }

        static string Transform(string text, TextTransform transform) =>
            transform == TextTransform.Uppercase ? text?.ToUpperInvariant() : transform == TextTransform.Lowercase ? text?.ToLowerInvariant() : text;

        static string Source(ImageSource source) => source switch
        {
            null => null,
            FileImageSource file => string.IsNullOrEmpty(file.File) ? null : file.File,
            UriImageSource uri => uri.Uri?.OriginalString,
            FontImageSource font => font.Glyph,
            _ => source.GetType().Name
        };
    }
}
