/*
 * Builds, in code, a horizontal time-info row for PlanningDetail and exposes a bindable
 * HeaderColor property. The row holds a spacer, a bold localized caption, a colon, the
 * elapsed-time text and two sync-status icons. Every binding in the row reads from the
 * BindingContext of bottomButtonBar rather than from the row's own context, so the row follows
 * whatever that element is bound to. The shared label style is looked up by key, first in this
 * view's resources and then in the application's.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Views
{
    public partial class PlanningDetail : ContentView
    {
        /// <summary>
        /// No default value is given, so the bindable property starts at the default Color, while
        /// the getter reports the field's DarkGoldenrod until the setter runs.
        /// </summary>
        public static readonly BindableProperty HeaderColorProperty = BindableProperty.Create(propertyName: "HeaderColor", 
            returnType: typeof(Color), 
            declaringType: typeof(PlanningDetail),
            defaultBindingMode: BindingMode.OneWay);

        private Color _headerColor = Color.DarkGoldenrod;
        [Xamarin.Forms.TypeConverter(typeof(ColorTypeConverter))]
        public Color HeaderColor
        {
            // The setter writes both the bindable property and the field, and the getter returns
            // only the field, so a value that reaches HeaderColorProperty without passing through
            // this setter is not returned by the getter.
            set { base.SetValue(HeaderColorProperty, value); _headerColor = value; }
            get { return _headerColor; }
        }

        private StackLayout CreateTimeInfoTemplateContent()
        {
            // A null result leaves every label below on its default look rather than failing.
            var timeInfoStyle = GetStaticStyle("TimeInfoStyle");

            var layout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(0),
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 60
            };

            var spacerLabel = new Label
            {
                Style = timeInfoStyle,
                WidthRequest = 18
            };
            layout.Children.Add(spacerLabel);

            var registeredTimeLabel = new Label
            {
                Style = timeInfoStyle,
                FontAttributes = FontAttributes.Bold
            };
            // The path indexes the Localizations collection with the key Planning_Registered_Time,
            // so the caption text comes from the bound object, not from this code.
            registeredTimeLabel.SetBinding(Label.TextProperty,
                new Binding("BindingContext.Localizations[Planning_Registered_Time]", source: bottomButtonBar));
            layout.Children.Add(registeredTimeLabel);

            var separatorLabel = new Label
            {
                Style = timeInfoStyle,
                Text = ": ",
                FontAttributes = FontAttributes.Bold
            };
            layout.Children.Add(separatorLabel);

            // FillAndExpand makes this label take the leftover width, which pushes the two sync
            // icons to the right end.
            var elapsedTimeLabel = new Label
            {
                Style = timeInfoStyle,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            elapsedTimeLabel.SetBinding(Label.TextProperty,
                new Binding("BindingContext.TimeManager.FormattedElapsedTime", source: bottomButtonBar));
            layout.Children.Add(elapsedTimeLabel);

            var notSyncedView = new ContentView
            {
                BackgroundColor = Color.FromRgb(228, 227, 227),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(22),
                Content = new Image
                {
                    Source = "SyncProblem2.png",
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    IsOpaque = true
                }
            };
            // Both icons are always added to the row. IsNotSynced and IsSynced each decide one
            // icon's visibility, and the two values are bound independently.
            notSyncedView.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("BindingContext.IsNotSynced", source: bottomButtonBar));
            layout.Children.Add(notSyncedView);

            var syncedView = new ContentView
            {
                BackgroundColor = Color.FromRgb(228, 227, 227),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(22),
                Content = new Image
                {
                    Source = "SyncOk.png",
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    IsOpaque = true
                }
            };
            syncedView.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("BindingContext.IsSynced", source: bottomButtonBar));
            layout.Children.Add(syncedView);

            return layout;
        }

        private Style GetStaticStyle(string key)
        {
            object value;
            // The view's own resources win over application resources when both define the key.
            // "as Style" turns a non-Style entry under that key into null.
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value as Style;
            if (Application.Current != null && Application.Current.Resources != null
                && Application.Current.Resources.TryGetValue(key, out value))
                return value as Style;
            // Reached when neither dictionary has the key or Application.Current is null.
            return null;
        }
    }
}
