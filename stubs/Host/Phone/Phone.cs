// Plain stand-in for the phone: hosts a Xamarin.Forms Application on the UI loop, shows its
// screen as text and takes the user's commands.
//
// API for the Host's Program and for tests (one phone at a time: Xamarin.Forms keeps static state):
//   using var phone = Phone.Start(dataDir, serverUrl);  // Dortevel.App; both optional: a fresh dataDir per test,
//                                 // serverUrl null = start stubs/Server in-process on a free port
//   (Phone.Start(() => new SomeApp(), dataDir, registerDevices) hosts any Xamarin.Forms Application)
//   phone.Screen                  // the current screen text (after the last command settled)
//   phone.Do("tap 3")             // runs one command, waits until the app is idle, returns what it printed + the screen
//   phone.App / phone.Loop        // the Application and the UI loop (phone.Loop.Invoke(() => ...) to touch the UI)
//   phone.Server                  // the in-process server stand-in (RunningServer: Address, State), when the phone started one
//   phone.Dispose()
// Commands: tap N, type N TEXT, pick N OPTION, date N YYYY-MM-DD, check N, answer BUTTON, back, menu,
// resume, sleep, quit, plus the app's own (push, scan: see Phone.Extra).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Dortevel.Host
{
    public sealed partial class Phone : IDisposable
    {
        static Phone current;
        static readonly object logGate = new object();
        static readonly StringBuilder pendingLog = new StringBuilder();

        public UiLoop Loop { get; }
        public Application App { get; private set; }
        public string Screen { get; private set; } = "";

        /// <summary>True after "sleep" until "resume": the app is in the background.</summary>
        public bool Asleep { get; private set; }

        /// <summary>App-specific commands (name -> handler run on the UI loop with the rest of the line).</summary>
        public readonly Dictionary<string, Action<string>> Extra = new Dictionary<string, Action<string>>(StringComparer.OrdinalIgnoreCase);
        internal Action OnDispose;

        readonly Screen screen = new Screen();
        readonly List<object> dialogs = new List<object>();
        Page shownMain, shownPage, shownPopup;

        /// <summary>Reports a device event (mail composed, link opened, ...); shown above the next screen.</summary>
        public static void Log(string line)
        {
            lock (logGate) pendingLog.AppendLine(line);
        }

        Phone(UiLoop loop) => Loop = loop;
        static readonly bool Debug = Environment.GetEnvironmentVariable("DORTEVEL_HOST_DEBUG") == "1";

        /// <summary>Starts the phone: platform stand-ins, then the app made by createApp, then SendStart.</summary>
        public static Phone Start(Func<Application> createApp, string dataDir = null, Action<Phone> registerDevices = null)
        {
            current?.Dispose();
            if (dataDir != null) Xamarin.Essentials.DeviceStore.Folder = dataDir;
            Xamarin.Essentials.DeviceStore.Log = Log;
            lock (logGate) pendingLog.Clear();

            var loop = new UiLoop();
            var phone = current = new Phone(loop);
            Device.PlatformServices = new PlatformServices(loop);
            Device.Info = new PhoneDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Ticker.SetDefault(new LoopTicker(loop));
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<IDeserializer, PropertiesStore>();
            registerDevices?.Invoke(phone);

            loop.Error = e =>
            {
                Console.Error.WriteLine("[app error] " + e);
                Log($"[app error] {e.GetType().Name}: {e.Message}");
            };
            MessagingCenter.Subscribe<Page, AlertArguments>(phone, Page.AlertSignalName, (p, a) => phone.Open(a));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(phone, Page.ActionSheetSignalName, (p, a) => phone.Open(a));
            MessagingCenter.Subscribe<Page, PromptArguments>(phone, Page.PromptSignalName, (p, a) => phone.Open(a));

            loop.Invoke(() =>
            {
                phone.App = createApp();
                phone.App.DescendantAdded += (s, e) => { if (e.Element is Page page) page.IsPlatformEnabled = true; };
                if (phone.App.MainPage != null) phone.App.MainPage.IsPlatformEnabled = true;
                phone.App.SendStart();
            });
            phone.Settle();
            return phone;
        }

        /// <summary>An alert, action sheet or prompt the app opened (kept on the UI loop).</summary>
        void Open(object dialog)
        {
            if (Loop.IsOnThread) dialogs.Add(dialog);
            else Loop.BeginInvoke(() => dialogs.Add(dialog));
        }

        /// <summary>Runs one command line and returns the device events it caused followed by the new screen.</summary>
        public string Do(string line)
        {
            line = (line ?? "").Trim();
            if (line.Length == 0) return Screen;
            var parts = line.Split(new[] { ' ' }, 2);
            var verb = parts[0].ToLowerInvariant();
            var rest = parts.Length > 1 ? parts[1].Trim() : "";
            string error = null;
            try
            {
                Loop.Invoke(() => error = Run(verb, rest));
            }
            catch (Exception e)
            {
                error = "error: " + (e is AggregateException a ? a.InnerException : e);
            }
            if (error != null) Log(error);
            Settle();
            return Screen;
        }

        string Run(string verb, string rest)
        {
            switch (verb)
            {
                case "tap": return WithItem(rest, (item, _) => { if (item.Tap == null) return "nothing to tap there"; item.Tap(); return null; });
                case "type": return WithItem(rest, Type);
                case "pick": return WithItem(rest, Pick);
                case "date": return WithItem(rest, (item, arg) =>
                {
                    if (!(item.Element is DatePicker dp)) return "not a date";
                    dp.Date = DateTime.ParseExact(arg, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                    return null;
                });
                case "check": return WithItem(rest, (item, _) =>
                {
                    if (!(item.Element is Switch || item.Element is CheckBox || item.Element is SwitchCell)) return "not a switch";
                    item.Tap(); return null;
                });
                case "enter": return WithItem(rest, (item, _) => { if (!(item.Element is Entry en)) return "not an entry"; en.SendCompleted(); return null; });
                case "answer": return Answer(rest);
                case "back": return Back();
                case "menu": return Menu();
                case "resume": Asleep = false; App.SendResume(); return null;
                case "sleep": Asleep = true; App.SendSleep(); return null;
                case "quit": return null;
            }
            if (Extra.TryGetValue(verb, out var extra)) { extra(rest); return null; }
            return "unknown command: " + verb;
        }

        string WithItem(string rest, Func<Interactive, string, string> action)
        {
            if (dialogs.Count > 0) return "an alert is open: answer it first";
            var parts = rest.Split(new[] { ' ' }, 2);
            if (!int.TryParse(parts[0], out int n) || n < 1 || n > screen.Items.Count) return "no element " + parts[0];
            var item = screen.Items[n - 1];
            if (item.Element is VisualElement ve && !ve.IsEnabled) return "element " + n + " is disabled";
            return action(item, parts.Length > 1 ? parts[1] : "");
        }

        static string Type(Interactive item, string text)
        {
            switch (item.Element)
            {
                case InputView input: input.Text = text; return null;   // Entry, Editor, SearchBar
                case EntryCell cell: cell.Text = text; return null;
                default: return "not a text field";
            }
        }

        static string Pick(Interactive item, string option)
        {
            if (!(item.Element is Picker picker)) return "not a picker";
            int index = picker.Items.IndexOf(picker.Items.FirstOrDefault(i => string.Equals(i, option, StringComparison.OrdinalIgnoreCase)));
            if (index < 0) return "no option " + option;
            picker.SelectedIndex = index;
            return null;
        }

        string Answer(string button)
        {
            if (dialogs.Count == 0) return "no alert is open";
            var dialog = dialogs[0];
            bool Is(string b) => b != null && string.Equals(b, button, StringComparison.OrdinalIgnoreCase);
            switch (dialog)
            {
                case AlertArguments alert:
                    if (Is(alert.Accept)) alert.SetResult(true);
                    else if (Is(alert.Cancel)) alert.SetResult(false);
                    else return "no button " + button;
                    break;
                case ActionSheetArguments sheet:
                    var choice = new[] { sheet.Cancel, sheet.Destruction }.Concat(sheet.Buttons ?? new string[0]).FirstOrDefault(Is);
                    if (choice == null) return "no button " + button;
                    sheet.SetResult(choice);
                    break;
                case PromptArguments prompt:
                    if (Is(prompt.Cancel)) prompt.SetResult(null);
                    else if (Is(prompt.Accept)) prompt.SetResult(prompt.InitialValue ?? "");
                    else prompt.SetResult(button);
                    break;
            }
            dialogs.RemoveAt(0);
            return null;
        }

        string Back()
        {
            if (dialogs.Count > 0)
            {
                switch (dialogs[0])
                {
                    case AlertArguments a: a.SetResult(false); break;
                    case ActionSheetArguments s: s.SetResult(s.Cancel); break;
                    case PromptArguments p: p.SetResult(null); break;
                }
                dialogs.RemoveAt(0);
                return null;
            }
            var main = App.MainPage;
            if (main is Shell open && MenuShown(open)) { open.FlyoutIsPresented = false; return null; }
            if (main is FlyoutPage fp && fp.IsPresented) { fp.IsPresented = false; return null; }
            var popup = Popups.Top();
            if (popup != null)
            {
                if (!popup.SendBackButtonPressed()) Popups.Pop();
                return null;
            }
            var modal = main?.Navigation.ModalStack.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed()) main.Navigation.PopModalAsync();
                return null;
            }
            if (main != null && !main.SendBackButtonPressed())
                return "(back leaves the app)";
            return null;
        }

        string Menu()
        {
            switch (App.MainPage)
            {
                case Shell shell when HasFlyout(shell): shell.FlyoutIsPresented = true; return null;
                case FlyoutPage fp: fp.IsPresented = true; return null;
                default: return "this page has no menu";
            }
        }

        /// <summary>Waits until the app is idle, lets pages appear, and renders the screen.</summary>
        void Settle()
        {
            var deadline = Environment.TickCount64 + 30000;
            for (int round = 0; round < 20; round++)
            {
                WaitIdle(deadline);
                if (!Loop.Invoke(Prepare)) break;
            }
            string log;
            lock (logGate) { log = pendingLog.ToString(); pendingLog.Clear(); }
            string text;
            try { text = Loop.Invoke(Render); }
            catch (Exception e) { Console.Error.WriteLine(e); text = "[screen error] " + (e.InnerException ?? e).Message + "\n"; }
            Screen = log + text;
        }

        /// <summary>
        /// Waits until nothing is queued or running on the UI loop, no timer is due soon and no HTTP
        /// request is in flight, for 100 ms in a row (1.2 s while async void handlers are still
        /// running, e.g. in a short Task.Delay), or until the deadline.
        /// </summary>
        void WaitIdle(long deadline)
        {
            while (Environment.TickCount64 < deadline)
            {
                bool quiet = Loop.IsQuiet(out int openAsync, out long quietMs) && Network.Pending == 0;
                quietMs = Math.Min(quietMs, Network.MsSinceLastDone);
                int dialogCount = dialogs.Count;
                long need = openAsync > 0 && dialogCount == 0 ? 1200 : 100;
                if (quiet && quietMs >= need) return;
                if (Debug) Console.Error.WriteLine($"[idle] quiet={quiet} async={openAsync} quietMs={quietMs} net={Network.Pending} dialogs={dialogCount}");
                Thread.Sleep(10);
            }
        }

        /// <summary>The Shell's flyout can open: its behaviour (or the current page's) is Flyout.</summary>
        static bool HasFlyout(Shell shell)
        {
            var page = shell.CurrentPage;
            var behavior = page != null && page.IsSet(Shell.FlyoutBehaviorProperty) ? Shell.GetFlyoutBehavior(page) : shell.FlyoutBehavior;
            return behavior == FlyoutBehavior.Flyout;
        }

        static bool MenuShown(Shell shell) => shell.FlyoutIsPresented && HasFlyout(shell);

        /// <summary>The page the user sees inside a container page.</summary>
        static Page Visible(Page page)
        {
            switch (page)
            {
                case Shell shell:
                    var content = shell.CurrentItem?.CurrentItem?.CurrentItem;
                    if (content != null) ((IShellContentController)content).GetOrCreateContent();
                    return shell.CurrentPage == null ? shell : Visible(shell.CurrentPage);
                case NavigationPage nav: return nav.CurrentPage == null ? nav : Visible(nav.CurrentPage);
                case FlyoutPage fp: return fp.IsPresented ? fp.Flyout : Visible(fp.Detail);
                case TabbedPage tp: return tp.CurrentPage == null ? tp : Visible(tp.CurrentPage);
                default: return page;
            }
        }

        static void Enable(Page page)
        {
            for (Element e = page; e != null; e = e.Parent)
                if (e is Page p && !p.IsPlatformEnabled) p.IsPlatformEnabled = true;
        }

        bool Show(ref Page shown, Page now)
        {
            if (now != null) Enable(now);
            if (now == shown) return false;
            var old = shown;
            shown = now;
            old?.SendDisappearing();
            now?.SendAppearing();
            return true;
        }

        /// <summary>Sets up what is now on screen (platform enabled, appearing); true if anything changed.</summary>
        bool Prepare()
        {
            var main = App.MainPage;
            bool changed = Show(ref shownMain, main);
            if (main == null) return changed;
            var modal = main.Navigation.ModalStack.LastOrDefault();
            changed |= Show(ref shownPage, Visible(modal ?? main));
            // The popup stand-in sends Appearing/Disappearing to its pages itself.
            var popup = Popups.Top();
            if (popup != shownPopup) { shownPopup = popup; changed = true; }
            if (popup != null) Enable(popup);
            return changed;
        }

        string Render()
        {
            screen.Begin();
            var main = App.MainPage;
            if (main == null) { screen.Line("(blank screen)"); return screen.Text; }
            var modal = main.Navigation.ModalStack.LastOrDefault();
            var page = Visible(modal ?? main);
            var popup = Popups.Top();
            if (main is Shell menuShell && MenuShown(menuShell))
                screen.Menu(menuShell, e => { menuShell.FlyoutIsPresented = false; ((IShellController)menuShell).OnFlyoutItemSelected(e); });
            else if (popup != null)
                screen.Heading(page, modal != null ? "== modal" : "==");   // a popup blocks the page beneath it
            else
            {
                var titleView = Shell.GetTitleView(page) ?? NavigationPage.GetTitleView(page);
                screen.Page(page, modal != null ? "== modal" : "==");
                if (titleView != null) { screen.Line("title bar:"); screen.Walk(titleView, false); }
                if (modal == null && main is Shell shell && shell.CurrentItem != null && Shell.GetTabBarIsVisible(page))
                {
                    var section = shell.CurrentItem.CurrentItem;
                    if (section != null)
                        screen.Tabs("top tabs: ", section.Items, section.CurrentItem, t => section.CurrentItem = (ShellContent)t);
                    screen.Tabs("tabs: ", shell.CurrentItem.Items, section, t => ((IShellItemController)shell.CurrentItem).ProposeSection((ShellSection)t, true));
                }
                var tabbed = (modal ?? main) as TabbedPage ?? (page.Parent as NavigationPage)?.Parent as TabbedPage ?? page.Parent as TabbedPage;
                if (tabbed != null)
                    screen.Line("tabs: " + string.Join("  ", tabbed.Children.Select(c => c.Title + (c == tabbed.CurrentPage ? "*" : ""))));
            }
            if (popup != null) screen.Page(popup, "-- popup");
            if (dialogs.Count > 0)
            {
                switch (dialogs[0])
                {
                    case AlertArguments a:
                        screen.Line("-- alert: " + a.Title);
                        if (!string.IsNullOrEmpty(a.Message)) screen.Line(a.Message);
                        screen.Line("answer: " + string.Join(" | ", new[] { a.Accept, a.Cancel }.Where(b => b != null)));
                        break;
                    case ActionSheetArguments s:
                        screen.Line("-- action sheet: " + s.Title);
                        screen.Line("answer: " + string.Join(" | ", (s.Buttons ?? new string[0]).Concat(new[] { s.Destruction, s.Cancel }).Where(b => b != null)));
                        break;
                    case PromptArguments p:
                        screen.Line("-- prompt: " + p.Title);
                        if (!string.IsNullOrEmpty(p.Message)) screen.Line(p.Message);
                        screen.Line($"answer: TEXT | {p.Accept} | {p.Cancel}");
                        break;
                }
            }
            return screen.Text;
        }

        public void Dispose()
        {
            if (current == this) current = null;
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(this, Page.PromptSignalName);
            // The popup layer goes with the app: the next phone starts without this one's popups.
            if (Popups.Top() != null) try { Loop.Invoke(Popups.Clear); } catch { }
            Loop.Stop();
            // Forget the app's own subscriptions and the current application, so the next phone starts clean.
            typeof(MessagingCenter).GetMethod("ClearSubscribers", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)?.Invoke(null, null);
            Application.ClearCurrent();
            OnDispose?.Invoke();
        }
    }
}
