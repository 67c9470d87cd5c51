/*
 * Shows a view model by creating a view for it and placing that view as the presenter's content.
 * The view type comes from ViewType or, if that is unset, from a view model that implements
 * ICanDefineViewType. On each ViewModel change, the new view gets the view model as its
 * BindingContext, and IHasView view models receive the view. IHasInitialize view models are then
 * awaited, and only afterwards is the previous view model destroyed if it implements IHasDestroy.
 */
using System;
using StaffApp.Core.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Custom
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewModelPresenter : ContentPresenter
    {
        public static readonly BindableProperty ViewModelProperty = BindableProperty.Create(
            "ViewModel",
            typeof(object),
            typeof(ViewModelPresenter),
            null,
            propertyChanged: ViewModelChanged);

        public static readonly BindableProperty ViewTypeProperty = BindableProperty.Create(
            "ViewType",
            typeof(Type),
            typeof(ViewModelPresenter));

        /// <summary>
        /// Returns null when neither source supplies a type, and also when the created instance is
        /// not a View, because of the as cast.
        /// </summary>
        private static View ResolveView(ViewModelPresenter vmp, object newValue)
        {
            var view_type = vmp.ViewType;

            if (view_type == null)
            {
                if (newValue is ICanDefineViewType define_type)
                    view_type = define_type.ViewType;

                if (view_type == null)
                    return null;
            }

            return Activator.CreateInstance(view_type) as View;
        }

        private static async void ViewModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var vm_pr = bindable as ViewModelPresenter;

            if (vm_pr == null)
                return;

            var view = ResolveView(vm_pr, newValue);

            if (view != null)
                view.BindingContext = newValue;

            // Content is assigned even when the view is null, which clears the presenter.
            vm_pr.Content = view;

            if (newValue is IHasView has_view)
                has_view.View = view;

            if (newValue is IHasInitialize initialize)
                await initialize.Initialize();

            // Destroy runs only after the new view model's Initialize completes. Because this
            // callback is async void, nothing awaits it, and an exception here does not reach the
            // code that set ViewModel.
            if (oldValue is IHasDestroy destroy)
                destroy.Destroy();
        }

        public ViewModelPresenter()
        {
            InitializeComponent();
        }

        public object ViewModel
        {
            get { return GetValue(ViewModelProperty); }
            set
            {
                if (Equals(ViewModel, value))
                    return;

                SetValue(ViewModelProperty, value);
                OnPropertyChanged();
            }
        }

        public Type ViewType
        {
            get { return (Type)GetValue(ViewTypeProperty); }
            set
            {
                if (ViewType == value)
                    return;

                SetValue(ViewTypeProperty, value);
                OnPropertyChanged();
            }
        }
    }
}
