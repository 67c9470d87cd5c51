/*
 * Base view model that binds to a view, finds the Page above it and turns that page's Appearing
 * and Disappearing events into overridable async hooks. Setting View first resolves Page and
 * subscribes to the events, then calls OnViewChanging for subclasses. Destroy unsubscribes, clears
 * Page and View and then calls OnDestroy. Localizations are resolved from UnityConfig.Container,
 * so the container must be configured before any view model is constructed.
 */
using System;
using System.Threading.Tasks;

using Infrastructure.Shared.Extensions;

using StaffApp.Core.Helpers;

using Unity;

using Xamarin.Forms;

namespace StaffApp.Core.ViewModels
{
    public class BasicViewModel : NotifyPropertyChangedBase, IHasView, IHasDestroy, IHasInitialize, IHasLocalizations
    {
        public BasicViewModel()
        {
            Localizations = UnityConfig.Container.Resolve<DefaultValueDictionary<string, string>>();
        }
        public DefaultValueDictionary<string, string> Localizations { get; }
        bool _isLoading;
        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                if (_isLoading == value)
                    return;
                // IsNotLoading is raised as well because it is computed from this field.
                _isLoading = value;
                OnPropertyChanged(nameof(IsNotLoading));
                OnPropertyChanged(nameof(IsLoading));
            }
        }
        public bool IsNotLoading => !IsLoading;

        Page _page;
        public Page Page
        {
            get { return _page; }
            private set
            {
                if (object.Equals(_page, value))
                    return;
                _page = value;
                OnPropertyChanged(nameof(Page));
            }
        }


        BindableObject _view;
        public BindableObject View
        {
            get { return _view; }
            set
            {
                if (object.Equals(_view, value))
                    return;
                _view = value;

                OnViewChanged();

                OnPropertyChanged(nameof(View));
            }
        }
        void OnViewChanged()
        {
            // Clearing the view still notifies subclasses but leaves Page untouched. Destroy
            // clears Page separately.
            if (View == null)
            {
                OnViewChanging();
                return;
            }

            // Walks up from the view to the first enclosing Page, which becomes Page and receives
            // the event subscriptions. If no Page is found, Page keeps its previous value.
            for (var element = (Element)View; element != null; element = element.Parent)
            {
                if (!(element is Page page))
                    continue;

                Page = page;
                page.Appearing += Page_Appearing;
                page.Disappearing += Page_Disappearing;
                break;
            }
            OnViewChanging();
        }
        protected virtual void OnViewChanging()
        {
        }

        /// <summary>
        /// Exceptions thrown in these async void handlers reach the synchronization context, not
        /// the code that raised the event.
        /// </summary>
        async void Page_Appearing(object sender, EventArgs e)
        {
            await Initialize();
        }
        async void Page_Disappearing(object sender, EventArgs e)
        {
            await OnDisappearing();
        }

        bool _firstTime = true;
        /// <summary>
        /// OnInitializing runs only on the first call and OnAppearing runs on every call. The first
        /// appearance runs both, and each later appearance runs only OnAppearing. Destroy does not
        /// reset the flag.
        /// </summary>
        public async Task Initialize()
        {
            if (_firstTime)
            {
                _firstTime = false;
                await OnInitializing();
            }
            await OnAppearing();
        }
        protected virtual Task OnInitializing()
        {
            return Task.CompletedTask;
        }

        protected virtual Task OnAppearing()
        {
            return Task.CompletedTask;
        }
        protected virtual Task OnDisappearing()
        {
            return Task.CompletedTask;
        }

        public void Destroy()
        {
            if (Page != null)
            {
                Page.Appearing -= Page_Appearing;
                Page.Disappearing -= Page_Disappearing;
            }
            // Page is cleared before View. Setting View to null then triggers OnViewChanging with
            // no view, so subclasses drop their navigation too.
            Page = null;
            View = null;
            OnDestroy();
        }
        protected virtual void OnDestroy()
        {
        }
    }
}
