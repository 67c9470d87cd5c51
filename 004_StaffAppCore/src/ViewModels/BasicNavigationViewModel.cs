/*
 * Base view model for screens that navigate. It finds the INavigation of the nearest visual
 * element above the bound view and wraps push, pop, remove and wait-for-close calls around it. It
 * also wraps the hosting page's alert, action sheet and prompt dialogs, and it keeps a connection
 * icon name driven by connection notifications. Every wrapper quietly does nothing, or returns
 * false or null, while no page or navigation is attached.
 */
using System.Collections.Generic;
using System.Linq;

using System.Threading;
using System.Threading.Tasks;

using Infrastructure.Shared;
using Infrastructure.Shared.Helpers;

using StaffApp.Core.Messaging;

using Xamarin.Forms;

using Unity;

namespace StaffApp.Core.ViewModels
{
    public class BasicNavigationViewModel : BasicViewModel
    {
        /// <summary>
        /// Set only from OnViewChanging, so it follows the view's attachment and becomes null once
        /// the view is cleared.
        /// </summary>
        INavigation _navigation;
        public INavigation Navigation
        {
            get { return _navigation; }
            private set
            {
                if (Equals(_navigation, value))
                    return;
                _navigation = value;

                // NavigationStack is derived from Navigation, so both names are raised whenever
                // the navigation changes.
                OnPropertyChanged(nameof(NavigationStack));
                OnPropertyChanged(nameof(Navigation));
            }
        }

        /// <summary>
        /// The base class calls this after it has resolved Page, both when a view is set and when
        /// it is cleared. Sealed so subclasses cannot bypass the navigation lookup.
        /// </summary>
        protected sealed override void OnViewChanging()
        {
            Element visualElement;
            // Climbs the parent chain and stops at the first VisualElement, which is the view
            // itself when it is already one. A null view leaves the variable null, so Navigation
            // is reset to null.
            for (visualElement = (Element)View;
                    visualElement != null && !(visualElement is VisualElement);
                    visualElement = visualElement.Parent)
                ;

            Navigation = (visualElement as VisualElement)?.Navigation;
        }
       
        /// <summary>
        /// An empty or null cancel label falls back to the localized "Cancel_Text" entry. Returns
        /// false when no page is attached, the same result as the user pressing cancel.
        /// </summary>
        public async Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            if (Page == null)
                return false;

            return await Page.DisplayAlert(title, message, accept, string.IsNullOrEmpty(cancel) ? Localizations["Cancel_Text"] : cancel);
        }

        public async Task DisplayAlert(string title, string message, string cancel)
        {
            if (Page == null)
                return;

            await Page.DisplayAlert(title, message, string.IsNullOrEmpty(cancel) ? Localizations["Cancel_Text"] : cancel);
        }

        public async Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
        {
            if (Page == null)
                return null;

            return await Page.DisplayActionSheet(title, cancel, destruction, buttons);
        }
        public async Task<string> DisplayPromptAsync(string title, string message)
        {
            if (Page == null)
                return null;

            return await Page.DisplayPromptAsync(title, message);
        }


        NotificationMessage _notificationMessage;
        public NotificationMessage NotificationMessage
        {
            get { return _notificationMessage; }
            set
            {
                _notificationMessage = value;
                OnPropertyChanged(nameof(NotificationMessage));
            }
        }

        /// <summary>
        /// Only the two connection subjects are handled and any other subject is ignored. The icon
        /// follows msg.IsConnected, not the subject, so CONNECTION_LOST with IsConnected true still
        /// shows success.png.
        /// </summary>
        protected void HandleNotification(SimpleNotificationMessage msg)
        {
            switch (msg.Subject)
            {
                case "CONNECTION_LOST":
                case "CONNECTION_RESTORED":
                    ConnectionIcon = msg.IsConnected ? "success.png" : "SyncProblem.png";
                    break;
            }
        }

        string _connectionIcon;
        public string ConnectionIcon
        {
            get { return _connectionIcon; }
            set
            {
                _connectionIcon = value;
                OnPropertyChanged(nameof(ConnectionIcon));
            }
        }
        /// <summary>
        /// Returns true when obj or any extra argument is null, and callers return early on true.
        /// For example, PushAsync(nav, null) returns true, so nothing is pushed.
        /// </summary>
        private bool EnsureNotNull(object obj, params object[] objects)
        {
            if (obj == null)
                return true;
            if (objects == null)
                return false;
            return objects.Any(x => x == null);
        }

        /// <summary>
        /// Returns the popped page's BindingContext as T. The result is null if there is no
        /// navigation, no page was popped, or the context is not a T.
        /// </summary>
        public async Task<T> PopAsync<T>() where T : class
        {
            // Copied to a local so a view change during the await cannot swap the navigation being
            // used.
            var navigation = Navigation;
            if (EnsureNotNull(navigation))
                return default(T);

            var page = await navigation.PopAsync();
            return page?.BindingContext as T;
        }

        public async Task PopToRootAsync()
        {
            var navigation = Navigation;
            if (EnsureNotNull(navigation))
                return;
            await navigation.PopToRootAsync();
        }

        public async Task PushAsync(Page view)
        {
            var navigation = Navigation;
            if (EnsureNotNull(navigation, view))
                return;
            await navigation.PushAsync(view);
        }

        public IReadOnlyList<Page> NavigationStack => Navigation?.NavigationStack;

        public void RemovePage(Page page)
        {
            Navigation?.RemovePage(page);
        }

        /// <summary>
        /// A default CancellationToken is never cancelled, so this waits until the page leaves the
        /// stack or Navigation becomes null.
        /// </summary>
        public async Task WaitForClose(Page view, int pollingDelay = 300)
        {
            await WaitForClose(view, new CancellationToken(), pollingDelay);
        }

        private async Task WaitForClose(Page page, CancellationToken token, int pollingDelay)
        {
            if (page == null)
                return;

            IReadOnlyList<Page> stack;

            // Re-reads Navigation on each pass. The loop ends once the page is gone from the stack
            // or the view has been detached.
            while ((stack = Navigation?.NavigationStack) != null && stack.Contains(page))
            {
                await Task.Delay(pollingDelay, token);
                if (token.IsCancellationRequested)
                    return;
            }
        }
    }
}
