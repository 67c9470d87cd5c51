/*
 * Xamarin.Forms page that, when its binding context becomes an HrRequestsVacationViewModel, gives
 * that view model a callback which scrolls HRMenuView to a requested item.
 */
using StaffApp.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HrRequestsVacation : ContentPage
    {
        public HrRequestsVacation()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is HrRequestsVacationViewModel viewModel)
            {
                viewModel.ScrollToEnd = (x) =>
                {
                    // Queued on the main thread so the view model can invoke it from any thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // A null group means x is looked up as a plain item; it is aligned at the
                        // end, with animation.
                        HRMenuView.ScrollTo(x, null, ScrollToPosition.End, true);
                    });
                };
            }
        }
    }
}
