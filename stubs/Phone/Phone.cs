// Stands in for the phone itself: starts the app as the operating system does and takes a person's taps,
// typing and gestures as commands, answering each with what was printed and what the screen then shows.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using DrareVia;
using DrareVia.Services;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Switch = Xamarin.Forms.Switch;

namespace Handset
{
    public sealed class Phone : IDisposable
    {
        sealed class Refused : Exception
        {
            public Refused(string message) : base(message) { }
        }

        public const string Commands = "tap T | type T TEXT | pick T DATE | swipe DIR [T] | search T | refresh [T] | scroll T N | map LAT LNG KM | back | link URL | wait SECONDS | quit";

        readonly UiThread ui = new UiThread();
        readonly StringBuilder printed = new StringBuilder();
        readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> itemViews = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();
        TextWriter console, capture;
        List<Page> shown = new List<Page>();
        Drawing screen;
        VisualElement focused;

        /// <summary>The running app.</summary>
        public App App { get; private set; }

        /// <summary>The screen as last printed.</summary>
        public string Screen => screen?.Text ?? "";

        /// <summary>What the last printed screen numbered.</summary>
        public IReadOnlyList<Target> Targets => screen?.Targets ?? new List<Target>();

        /// <summary>Starts the app as a phone does (new App(), then the start of its lifecycle); returns what shows.</summary>
        public string Start()
        {
            console = Console.Out;
            capture = TextWriter.Synchronized(new StringWriter(printed));
            Console.SetOut(capture);
            ui.Crashed = Crash;
            ui.Invoke(() =>
            {
                Platform.Init(ui);
                _ = PopupNavigation.Instance.PopAllAsync(false);
                DependencyService.RegisterSingleton<IAppboyPlatformDelegate>(new Braze());
                DependencyService.RegisterSingleton<IBrightnessService>(new Brightness());
                DependencyService.RegisterSingleton<IAppTrackingTransparencyPermission>(new Tracking());
                App = new App();
                // A platform shows a new main page in place of everything, its modal pages too.
                App.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(Application.MainPage))
                        while (App.NavigationProxy.ModalStack.Count > 0) _ = App.NavigationProxy.PopModalAsync(false);
                };
                App.SendStart();
            });
            return Settle();
        }

        /// <summary>Runs one command (see Commands) and returns what was printed and the screen after it.</summary>
        public string Run(string command)
        {
            var parts = command.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return "";
            var verb = parts[0].ToLowerInvariant();
            var rest = parts.Length > 1 ? parts[1].Trim() : "";
            if (verb == "quit")
            {
                Dispose();
                return "";
            }
            try
            {
                if (verb == "wait") Thread.Sleep(TimeSpan.FromSeconds(double.Parse(rest, CultureInfo.InvariantCulture)));
                else ui.Invoke(() => Do(verb, rest));
            }
            catch (Refused e) { Console.WriteLine("[phone] " + e.Message); }
            catch (FormatException) { Console.WriteLine($"[phone] cannot read '{command}'; commands: {Commands}"); }
            catch (Exception e) { Crash(e); }
            return Settle();
        }

        /// <summary>Runs code on the UI thread, as the app's own code runs.</summary>
        public T Invoke<T>(Func<T> work)
        {
            T result = default;
            ui.Invoke(() => result = work());
            return result;
        }

        public void Dispose()
        {
            ui.Stop();
            if (console != null && Console.Out == capture) Console.SetOut(console);
        }

        static void Crash(Exception e)
        {
            var stack = (e.StackTrace ?? "").Split('\n').Take(4).Select(l => "    " + l.Trim());
            Console.WriteLine($"[phone] the app crashed: {e.GetType().Name}: {e.Message}\n{string.Join("\n", stack)}");
        }

        /// <summary>Runs the app's work until half a second passes with none, shows the page (Appearing,
        /// Disappearing, layout) and draws it.</summary>
        string Settle()
        {
            try
            {
                bool changed = true;
                for (int round = 0; changed && round < 5; round++)
                {
                    var waited = Stopwatch.StartNew();
                    while (!ui.IsQuiet(500) && waited.Elapsed < TimeSpan.FromSeconds(30)) Thread.Sleep(20);
                    ui.Invoke(() => changed = Show());
                }
                ui.Invoke(() => screen = Drawing.Draw(Top(), Heading(), itemViews));
            }
            catch (Exception e) { Crash(e); }
            string text;
            lock (capture)
            {
                text = printed.ToString();
                printed.Clear();
            }
            return text + Screen;
        }

        static Page Top()
        {
            var popups = PopupNavigation.Instance.PopupStack;
            if (popups.Count > 0) return popups[popups.Count - 1];
            var main = Application.Current?.MainPage;
            if (main == null) return new ContentPage();
            var modals = main.Navigation.ModalStack;
            return modals.Count > 0 ? modals[modals.Count - 1] : main;
        }

        static string Heading()
        {
            var top = Top();
            var kind = PopupNavigation.Instance.PopupStack.Contains(top) ? "popup " : top != Application.Current?.MainPage ? "modal " : "";
            var page = top;
            while (page is IPageContainer<Page> container && container.CurrentPage != null) page = container.CurrentPage;
            return kind + page.GetType().Name;
        }

        /// <summary>Sends Appearing and Disappearing as the pages on show change and lays them out; true if they changed.</summary>
        bool Show()
        {
            var now = new List<Page>();
            var main = Application.Current?.MainPage;
            if (main != null)
            {
                var modals = main.Navigation.ModalStack;
                for (var page = modals.Count > 0 ? modals[modals.Count - 1] : main; page != null; page = (page as IPageContainer<Page>)?.CurrentPage)
                    now.Add(page);
            }
            now.AddRange(PopupNavigation.Instance.PopupStack);
            var gone = shown.Except(now).Reverse().ToList();
            var come = now.Except(shown).ToList();
            shown = now;
            if (focused != null && !now.Contains(PageOf(focused))) Unfocus();
            foreach (var page in gone) page.SendDisappearing();
            foreach (var page in come) page.SendAppearing();
            foreach (var page in now.Where(p => p.Parent is Application))
            {
                Drawing.Enable(page);
                page.Layout(new Rectangle(0, 0, Platform.Width, Platform.Height));
                Relayout(page);
            }
            return gone.Count + come.Count > 0;
        }

        static void Relayout(Element element)
        {
            if (element is Page page) page.ForceLayout();
            else if (element is Layout layout) layout.ForceLayout();
            foreach (var child in ((IElementController)element).LogicalChildren) Relayout(child);
        }

        static Page PageOf(Element element)
        {
            while (element != null && !(element is Page)) element = element.Parent;
            return element as Page;
        }

        void Focus(VisualElement view)
        {
            if (focused == view) return;
            Unfocus();
            focused = view;
            view.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
        }

        void Unfocus()
        {
            var view = focused;
            focused = null;
            view?.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
        }

        void Do(string verb, string rest)
        {
            switch (verb)
            {
                case "tap":
                    Tap(Find(rest));
                    break;
                case "type":
                    {
                        var (target, text) = Split(rest, "entry", "search");
                        if (!(target.Element is InputView input) || !input.IsEnabled || input.IsReadOnly) throw new Refused($"[{target.Number}] takes no typing");
                        Focus(input);
                        // The whole text is set in one assignment, so TextChanged is raised once
                        // with the full value, whereas a device keyboard changes the text key by
                        // key.
                        input.Text = input.MaxLength >= 0 && text.Length > input.MaxLength ? text.Substring(0, input.MaxLength) : text;
                        break;
                    }
                case "pick":
                    {
                        var (target, value) = Split(rest, "date", "picker");
                        if (target.Element is DatePicker date)
                            date.Date = DateTime.ParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                        else if (target.Element is Picker picker)
                            picker.SelectedIndex = picker.Items.ToList().FindIndex(i => string.Equals(i, value, StringComparison.OrdinalIgnoreCase)) is int index && index >= 0
                                ? index : throw new Refused($"no '{value}' in [{target.Number}]");
                        else throw new Refused($"[{target.Number}] is no date or picker");
                        break;
                    }
                case "swipe":
                    {
                        var words = rest.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
                        if (!Enum.TryParse<SwipeDirection>(words.FirstOrDefault(), true, out var direction)) throw new FormatException();
                        bool Swipes(Target t) => t.Element is View v && v.GestureRecognizers.OfType<SwipeGestureRecognizer>().Any(s => (s.Direction & direction) != 0);
                        var target = words.Length > 1 ? Find(words[1]) : screen.Targets.FirstOrDefault(Swipes) ?? throw new Refused($"nothing on the screen swipes {direction}");
                        if (!Swipes(target)) throw new Refused($"[{target.Number}] does not swipe {direction}");
                        var view = (View)target.Element;
                        foreach (var swipe in view.GestureRecognizers.OfType<SwipeGestureRecognizer>().Where(s => (s.Direction & direction) != 0).ToList())
                            swipe.SendSwiped(view, direction);
                        break;
                    }
                case "search":
                    {
                        var target = Find(rest, "search");
                        if (!(target.Element is SearchBar bar)) throw new Refused($"[{target.Number}] is no search bar");
                        Focus(bar);
                        bar.OnSearchButtonPressed();
                        Unfocus();
                        break;
                    }
                case "refresh":
                    Refresh(rest == "" ? screen.Targets.FirstOrDefault(t => t.Kind == "refresh") ?? throw new Refused("nothing on the screen pulls to refresh") : Find(rest, "refresh"));
                    break;
                case "scroll":
                    {
                        int cut = rest.LastIndexOf(' ');
                        var position = int.Parse(rest.Substring(cut + 1), CultureInfo.InvariantCulture);
                        var target = cut < 0 ? screen.Targets.FirstOrDefault(t => t.Kind == "carousel") ?? throw new Refused("no carousel on the screen") : Find(rest.Substring(0, cut), "carousel");
                        if (!(target.Element is CarouselView carousel)) throw new Refused($"[{target.Number}] is no carousel");
                        var items = carousel.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
                        if (position < 0 || position >= items.Count) throw new Refused($"the carousel has positions 0 to {items.Count - 1}");
                        // The carousel jumps straight to the position from the renderer side, with
                        // none of the Scrolled events a finger swipe on a device raises along the
                        // way.
                        carousel.SetValueFromRenderer(CarouselView.CurrentItemProperty, items[position]);
                        carousel.SetValueFromRenderer(CarouselView.PositionProperty, position);
                        break;
                    }
                case "map":
                    {
                        var n = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(w => double.Parse(w, CultureInfo.InvariantCulture)).ToArray();
                        if (n.Length != 3) throw new FormatException();
                        var map = screen.Maps.FirstOrDefault() ?? throw new Refused("no map on the screen");
                        map.SetVisibleRegion(MapSpan.FromCenterAndRadius(new Position(n[0], n[1]), Distance.FromKilometers(n[2])));
                        break;
                    }
                case "back":
                    Back();
                    break;
                case "link":
                    App.OnAppLinkReceived(rest.Split(new[] { ':', '/' }, StringSplitOptions.RemoveEmptyEntries).ToList());
                    break;
                default:
                    throw new Refused($"unknown command '{verb}'; commands: {Commands}");
            }
        }

        void Tap(Target target)
        {
            if (target.Element is VisualElement view && !view.IsEnabled || target.Element is MenuItem item && !item.IsEnabled)
                throw new Refused($"[{target.Number}] is disabled");
            switch (target.Element)
            {
                case Button button:
                    button.SendPressed();
                    button.SendReleased();
                    button.SendClicked();
                    break;
                case ImageButton imageButton:
                    imageButton.SendPressed();
                    imageButton.SendReleased();
                    imageButton.SendClicked();
                    break;
                case InputView input:
                    Focus(input);
                    break;
                case Switch toggle:
                    toggle.IsToggled = !toggle.IsToggled;
                    break;
                case DatePicker _:
                case Picker _:
                    throw new Refused($"choose with: pick {target.Number} VALUE");
                case CarouselView _:
                    throw new Refused($"move it with: scroll {target.Number} POSITION");
                case Cell cell:
                    ((IListViewController)target.Owner).NotifyRowTapped(target.Index, cell);
                    break;
                case Page page:
                    ((TabbedPage)target.Owner).CurrentPage = page;
                    break;
                case MenuItem menuItem:
                    ((IMenuItemController)menuItem).Activate();
                    break;
                case Pin pin:
                    pin.SendMarkerClick();
                    break;
                default:
                    if (target.Kind == "refresh") Refresh(target);
                    else if (target.Kind == "item") Select((SelectableItemsView)target.Owner, target.Item);
                    else if (target.Element is View gestures && gestures.GestureRecognizers.OfType<TapGestureRecognizer>().ToList() is var taps && taps.Count > 0)
                        taps.ForEach(tap => tap.SendTapped(gestures));
                    else throw new Refused($"[{target.Number}] takes no tap; try swipe");
                    break;
            }
        }

        static void Select(SelectableItemsView items, object item)
        {
            if (items.SelectionMode == SelectionMode.Single) items.SelectedItem = item;
            else if (items.SelectionMode == SelectionMode.Multiple)
            {
                if (!items.SelectedItems.Remove(item)) items.SelectedItems.Add(item);
            }
        }

        static void Refresh(Target target)
        {
            if (target.Element is RefreshView view && view.IsEnabled) view.IsRefreshing = true;
            else if (target.Element is ListView list) list.BeginRefresh();
            else throw new Refused($"[{target.Number}] does not pull to refresh");
        }

        /// <summary>The back button: closes the top popup, else asks the top modal or main page to go back.</summary>
        void Back()
        {
            Unfocus();
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                _ = PopupNavigation.Instance.PopAsync();
                return;
            }
            var main = Application.Current.MainPage;
            var modals = main.Navigation.ModalStack;
            (modals.Count > 0 ? modals[modals.Count - 1] : main).SendBackButtonPressed();
        }

        /// <summary>A target by its number or shown text (the same text first, else the first that holds it).</summary>
        Target Find(string what, params string[] kinds)
        {
            what = what.Trim().Trim('"');
            if (what == "") throw new Refused("which one? give its number or its text");
            if (int.TryParse(what, out var number))
                return Targets.FirstOrDefault(t => t.Number == number) ?? throw new Refused($"no [{number}] on the screen");
            var fit = Targets.Where(t => kinds.Length == 0 || kinds.Contains(t.Kind)).ToList();
            return fit.FirstOrDefault(t => string.Equals(t.Text?.Trim(), what, StringComparison.OrdinalIgnoreCase))
                ?? fit.FirstOrDefault(t => t.Text?.IndexOf(what, StringComparison.OrdinalIgnoreCase) >= 0)
                ?? throw new Refused($"nothing called '{what}' on the screen");
        }

        /// <summary>"T VALUE": T is a number, a "quoted text" or one word; the value is the rest.</summary>
        (Target, string) Split(string rest, params string[] kinds)
        {
            int end = rest.StartsWith("\"") ? rest.IndexOf('"', 1) + 1 : rest.IndexOf(' ');
            if (end <= 0) end = rest.Length;
            return (Find(rest.Substring(0, end), kinds), rest.Substring(end).Trim());
        }
    }
}
