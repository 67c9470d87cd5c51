// Stand-in for Forms.Init, the renderers and the activity of a phone: it installs the platform services, marks
// every shown element as rendered (IsPlatformEnabled), sends Appearing/Disappearing as pages are shown and
// hidden, and hands the app's alerts, action sheets and prompts to the user.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Headless
{
    public sealed class HeadlessPlatform : IDisposable
    {
        private readonly UiThread ui;
        private readonly List<Dialog> dialogs = new List<Dialog>();
        private readonly List<string> notices = new List<string>();
        private readonly LogListener logListener;
        private Application app;

        private HeadlessPlatform(UiThread ui, string runtimePlatform)
        {
            this.ui = ui;
            Services = new HeadlessPlatformServices(ui, runtimePlatform);
            logListener = new DelegateLogListener((category, message) => Log?.Invoke($"{category}: {message}"));
        }

        public HeadlessPlatformServices Services { get; }

        /// <summary>Receives the Forms log and the platform's own messages.</summary>
        public Action<string> Log { get; set; }

        /// <summary>The open dialogs, the one on top last.</summary>
        public IReadOnlyList<Dialog> OpenDialogs
        {
            get
            {
                lock (dialogs)
                {
                    return dialogs.Where(d => d.IsOpen).ToList();
                }
            }
        }

        public Dialog Dialog => OpenDialogs.LastOrDefault();

        public Application App => app;

        /// <summary>
        /// What Forms.Init does on a phone. Registers <see cref="ISystemResourcesProvider"/>; the app's own
        /// platform services are registered by the caller afterwards, before the app is created.
        /// </summary>
        public static HeadlessPlatform Init(UiThread ui, string runtimePlatform = Device.Android, params Assembly[] appAssemblies)
        {
            // DependencyService scans the assemblies for [assembly: Dependency] once, at its first use.
            Registrar.ExtraAssemblies = appAssemblies;
            // MessagingCenter.Instance is static: subscribers of an earlier app in this process must not hear this one.
            typeof(MessagingCenter).GetMethod("ClearSubscribers", BindingFlags.Static | BindingFlags.NonPublic)?.Invoke(null, null);
            var platform = new HeadlessPlatform(ui, runtimePlatform);
            Device.PlatformServices = platform.Services;
            Device.Info = new HeadlessDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            Device.SetFlags(Array.Empty<string>());
            // Ticker.Default is cached statically: drop one bound to an earlier main thread.
            Ticker.SetDefault(null);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new HeadlessSystemResources());
            Xamarin.Forms.Internals.Log.Listeners.Add(platform.logListener);
            ui.WaitingForUser = () => platform.OpenDialogs.Count;
            ui.DialogAnswers = () => platform.OpenDialogs.Select(d => d.Answered);

            MessagingCenter.Subscribe<Page, AlertArguments>(platform, Page.AlertSignalName, (page, a) =>
                platform.Open(new Dialog("Alert", a.Title, a.Message, new[] { a.Accept, a.Cancel }, a.Cancel, reply => a.SetResult(reply == a.Accept)) { Answered = a.Result.Task }));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(platform, Page.ActionSheetSignalName, (page, a) =>
                platform.Open(new Dialog("ActionSheet", a.Title, null, (a.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { a.Destruction, a.Cancel }), a.Cancel, a.SetResult) { Answered = a.Result.Task }));
            MessagingCenter.Subscribe<Page, PromptArguments>(platform, Page.PromptSignalName, (page, a) =>
                platform.Open(new Dialog("Prompt", a.Title, a.Message, new[] { a.Accept, a.Cancel }, a.Cancel, reply => a.SetResult(reply == a.Cancel ? null : reply))
                {
                    InitialValue = a.InitialValue,
                    Placeholder = a.Placeholder,
                    Answered = a.Result.Task
                }));
            return platform;
        }

        /// <summary>What the activity does when the app is loaded: show the main page, then OnStart. Call on the UI thread.</summary>
        public void Start(Application application)
        {
            app = application;
            Application.Current = application;
            app.DescendantAdded += (s, e) => Enable(e.Element);
            app.ModalPushing += (s, e) => Disappear(ShownRoot());
            app.ModalPushed += (s, e) =>
            {
                Enable(e.Modal);
                Appear(e.Modal);
            };
            app.ModalPopping += (s, e) => Disappear(e.Modal);
            app.ModalPopped += (s, e) => Appear(ShownRoot());
            app.PropertyChanging += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                {
                    Disappear(app.MainPage);
                }
            };
            app.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                {
                    Enable(app.MainPage);
                    Appear(app.MainPage);
                }
            };
            Enable(app.MainPage);
            Appear(app.MainPage);
            app.SendStart();
        }

        /// <summary>A short notice the phone shows over the app (a toast); the screen shows it once.</summary>
        public void Notify(string text)
        {
            lock (notices)
            {
                notices.Add(text);
            }
            Log?.Invoke("Notice: " + text);
        }

        /// <summary>The notices since the last call.</summary>
        public IReadOnlyList<string> TakeNotices()
        {
            lock (notices)
            {
                var taken = notices.ToList();
                notices.Clear();
                return taken;
            }
        }

        /// <summary>The page on top: the last modal page, else the main page.</summary>
        public Page ShownRoot() => app?.MainPage?.Navigation.ModalStack.LastOrDefault() ?? app?.MainPage;

        /// <summary>The pages shown now, from the root down (a container before the pages it shows).</summary>
        public IEnumerable<Page> ShownPages()
        {
            var pending = new Stack<Page>();
            if (ShownRoot() != null)
            {
                pending.Push(ShownRoot());
            }
            while (pending.Count > 0)
            {
                var page = pending.Pop();
                yield return page;
                foreach (var child in ShownChildren(page).Reverse())
                {
                    pending.Push(child);
                }
            }
        }

        public void Dispose()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(this, Page.PromptSignalName);
            Xamarin.Forms.Internals.Log.Listeners.Remove(logListener);
            ui.WaitingForUser = () => 0;
            Ticker.SetDefault(null);
            if (Application.Current == app)
            {
                Application.Current = null;
            }
        }

        private static IEnumerable<Page> ShownChildren(Page page)
        {
            if (page is FlyoutPage flyout)
            {
                return new[] { flyout.Flyout, flyout.Detail }.Where(p => p != null);
            }
            var current = (page as IPageContainer<Page>)?.CurrentPage;
            return current != null ? new[] { current } : Enumerable.Empty<Page>();
        }

        private static void Appear(Page page)
        {
            if (page == null)
            {
                return;
            }
            ((IPageController)page).SendAppearing();
            foreach (var child in ShownChildren(page))
            {
                Appear(child);
            }
        }

        private static void Disappear(Page page)
        {
            if (page == null)
            {
                return;
            }
            foreach (var child in ShownChildren(page))
            {
                Disappear(child);
            }
            ((IPageController)page).SendDisappearing();
        }

        private void Open(Dialog dialog)
        {
            lock (dialogs)
            {
                dialogs.RemoveAll(d => !d.IsOpen);
                dialogs.Add(dialog);
            }
            Log?.Invoke("Dialog opened: " + dialog);
        }

        /// <summary>What a renderer does: the element (and all below it) is rendered from now on.</summary>
        private void Enable(Element element)
        {
            if (element == null)
            {
                return;
            }
            if (element is VisualElement visual && !visual.IsPlatformEnabled)
            {
                // Only the flag is set and the element's events are hooked. No native view stands
                // behind the element, whereas on a phone a renderer makes one.
                visual.IsPlatformEnabled = true;
                visual.FocusChangeRequested += OnFocusChangeRequested;
                if (visual is ScrollView scrollView)
                {
                    scrollView.ScrollToRequested += OnScrollToRequested;
                }
                if (visual is IPageContainer<Page> || visual is FlyoutPage)
                {
                    visual.PropertyChanging += OnContainerChanging;
                    visual.PropertyChanged += OnContainerChanged;
                }
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
            {
                Enable(child);
            }
        }

        private static bool IsPageProperty(string name)
            => name == nameof(NavigationPage.CurrentPage) || name == nameof(FlyoutPage.Detail) || name == nameof(FlyoutPage.Flyout);

        private Page PageProperty(object container, string name)
            => name == nameof(FlyoutPage.Detail) ? (container as FlyoutPage)?.Detail
                : name == nameof(FlyoutPage.Flyout) ? (container as FlyoutPage)?.Flyout
                : (container as IPageContainer<Page>)?.CurrentPage;

        private void OnContainerChanging(object sender, Xamarin.Forms.PropertyChangingEventArgs e)
        {
            if (IsPageProperty(e.PropertyName) && ShownPages().Contains(sender))
            {
                Disappear(PageProperty(sender, e.PropertyName));
            }
        }

        private void OnContainerChanged(object sender, PropertyChangedEventArgs e)
        {
            if (IsPageProperty(e.PropertyName) && ShownPages().Contains(sender))
            {
                var page = PageProperty(sender, e.PropertyName);
                Enable(page);
                Appear(page);
            }
        }

        /// <summary>
        /// Every focus request succeeds here: IsFocused is set straight from the request and the
        /// result is always true, while on a phone the renderer passes the request to the native
        /// view, which may not take the focus.
        /// </summary>
        private static void OnFocusChangeRequested(object sender, VisualElement.FocusRequestArgs e)
        {
            ((IVisualElementController)sender).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, e.Focus);
            e.Result = true;
        }

        private static void OnScrollToRequested(object sender, ScrollToRequestedEventArgs e)
        {
            var scrollView = (ScrollView)sender;
            var controller = (IScrollViewController)scrollView;
            // The scroll jumps straight to its end point and reports itself finished at once, and
            // ShouldAnimate is ignored; on a phone the renderer animates the scroll when asked and
            // reports it finished only when it ends.
            var point = e.Mode == ScrollToMode.Position ? new Point(e.ScrollX, e.ScrollY) : controller.GetScrollPositionForElement((VisualElement)e.Element, e.Position);
            controller.SetScrolledPosition(point.X, point.Y);
            controller.SendScrollFinished();
        }
    }
}
