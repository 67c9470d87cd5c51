/*
 * Builds the template for a bar whose only content is one full-width button that starts day time
 * registration. The button's text, enabled state and command all come from the binding context of
 * the dayRegistrationBar element, not from the template's own context.
 */
using StaffApp.Core.Helpers;
using StaffApp.Core.ViewModels;
using Xamarin.Forms;
using Infrastructure.Shared.Enums;
using Syncfusion.Licensing;
using Syncfusion.ListView.XForms;
using StaffApp.Core.Custom;

namespace StaffApp.Core.Views
{
    public partial class PlanningList : ContentView
    {
        /// <summary>
        /// The getter is expression-bodied, so every read returns a new DataTemplate.
        /// </summary>
        DataTemplate dayRegistrationBarTemplate => new DataTemplate(() =>
        {
            // Dividing by 255.0 keeps the division floating point; 150/255 in integers would give
            // 0.
            var startRegistrationButton = new Button {
                Image = "stopwatch.png",
                BackgroundColor =  Color.FromRgba(0/255.0, 150/255.0, 136/255.0, 1),
                TextColor = Color.White,
                CornerRadius = 0,
                BorderWidth = 0,
                Margin = new Thickness(0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // The bracketed part is an indexer key into Localizations.
            startRegistrationButton.SetBinding(Button.TextProperty,
                new Binding("BindingContext.Localizations[Planning_Day_StartRegistration_Button]", source: dayRegistrationBar));
            startRegistrationButton.SetBinding(VisualElement.IsEnabledProperty,
                new Binding("BindingContext.DayTimeRegistrationViewModel.StartRegistrationButtonIsEnabled", source: dayRegistrationBar));
            startRegistrationButton.SetBinding(Button.CommandProperty,
                new Binding("BindingContext.DayTimeRegistrationViewModel.StartRegistrationCommand", source: dayRegistrationBar));

            // Zero padding and spacing let the button fill the whole 60-unit bar.
            return new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(0),
                Spacing = 0,
                HeightRequest = 60,
                Children =
                {
                    startRegistrationButton
                }
            };
        });
    }
}
