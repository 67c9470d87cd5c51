// Stand-in for Telerik's RadCalendar (not served by NuGet here): a month of day buttons (weeks start on
// Monday, as the phone head sets) or a year of month buttons, with "<" and ">" to page and the title to
// switch between the two. Tapping a day selects it. Days with appointments carry one dot per appointment,
// and every cell is drawn with the style SetStyleForCell gives. SelectedDate, DisplayDate and ViewMode
// raise SelectionChanged, DisplayDateChanged and ViewChanged when they change.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using Telerik.XamarinForms.Common;
using Telerik.XamarinForms.Input.Calendar;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
    public class RadCalendar : ContentView
    {
        public static readonly BindableProperty SelectedDateProperty = BindableProperty.Create(nameof(SelectedDate), typeof(DateTime?), typeof(RadCalendar), null,
            propertyChanged: (bindable, oldValue, newValue) => ((RadCalendar)bindable).Changed(calendar => calendar.SelectionChanged?.Invoke(calendar, new CalendarSelectionChangedEventArgs<object>(oldValue, newValue))));

        public static readonly BindableProperty DisplayDateProperty = BindableProperty.Create(nameof(DisplayDate), typeof(DateTime), typeof(RadCalendar), DateTime.Today,
            propertyChanged: (bindable, oldValue, newValue) => ((RadCalendar)bindable).Changed(calendar => calendar.DisplayDateChanged?.Invoke(calendar, new ValueChangedEventArgs<object>(oldValue, newValue))));

        public static readonly BindableProperty ViewModeProperty = BindableProperty.Create(nameof(ViewMode), typeof(CalendarViewMode), typeof(RadCalendar), CalendarViewMode.Month,
            propertyChanged: (bindable, oldValue, newValue) => ((RadCalendar)bindable).Changed(calendar => calendar.ViewChanged?.Invoke(calendar, new ValueChangedEventArgs<CalendarViewMode>((CalendarViewMode)oldValue, (CalendarViewMode)newValue))));

        public static readonly BindableProperty AppointmentsSourceProperty = BindableProperty.Create(nameof(AppointmentsSource), typeof(IEnumerable), typeof(RadCalendar), null,
            propertyChanged: (bindable, oldValue, newValue) => ((RadCalendar)bindable).OnAppointmentsSourceChanged(oldValue as INotifyCollectionChanged, newValue as INotifyCollectionChanged));

        private readonly Button title = new Button();
        private readonly Grid cells = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
        private Func<CalendarCell, CalendarCellStyle> setStyleForCell;

        public RadCalendar()
        {
            var previous = new Button { Text = "<" };
            var next = new Button { Text = ">" };
            previous.Clicked += (sender, args) => Page(-1);
            next.Clicked += (sender, args) => Page(1);
            title.Clicked += (sender, args) => ViewMode = ViewMode == CalendarViewMode.Month ? CalendarViewMode.Year : CalendarViewMode.Month;
            var header = new Grid { ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Auto }, new ColumnDefinition(), new ColumnDefinition { Width = GridLength.Auto } } };
            header.Children.Add(previous, 0, 0);
            header.Children.Add(title, 1, 0);
            header.Children.Add(next, 2, 0);
            Content = new StackLayout { Children = { header, cells } };
            Draw();
        }

        public event EventHandler<CalendarSelectionChangedEventArgs<object>> SelectionChanged;

        public event EventHandler<ValueChangedEventArgs<object>> DisplayDateChanged;

        public event EventHandler<ValueChangedEventArgs<CalendarViewMode>> ViewChanged;

        public DateTime? SelectedDate
        {
            get => (DateTime?)GetValue(SelectedDateProperty);
            set => SetValue(SelectedDateProperty, value);
        }

        public DateTime DisplayDate
        {
            get => (DateTime)GetValue(DisplayDateProperty);
            set => SetValue(DisplayDateProperty, value);
        }

        public CalendarViewMode ViewMode
        {
            get => (CalendarViewMode)GetValue(ViewModeProperty);
            set => SetValue(ViewModeProperty, value);
        }

        /// <summary>The <see cref="Appointment"/>s to mark; a collection that notifies changes is followed.</summary>
        public IEnumerable AppointmentsSource
        {
            get => (IEnumerable)GetValue(AppointmentsSourceProperty);
            set => SetValue(AppointmentsSourceProperty, value);
        }

        public Func<CalendarCell, CalendarCellStyle> SetStyleForCell
        {
            get => setStyleForCell;
            set
            {
                setStyleForCell = value;
                Draw();
            }
        }

        private void Changed(Action<RadCalendar> raise)
        {
            raise(this);
            Draw();
        }

        private void OnAppointmentsSourceChanged(INotifyCollectionChanged oldSource, INotifyCollectionChanged newSource)
        {
            if (oldSource != null)
            {
                oldSource.CollectionChanged -= OnAppointmentsChanged;
            }
            if (newSource != null)
            {
                newSource.CollectionChanged += OnAppointmentsChanged;
            }
            Draw();
        }

        private void OnAppointmentsChanged(object sender, NotifyCollectionChangedEventArgs args) => Draw();

        private void Page(int step) => DisplayDate = ViewMode == CalendarViewMode.Month ? DisplayDate.AddMonths(step) : DisplayDate.AddYears(step);

        private void Draw()
        {
            var format = CultureInfo.CurrentCulture.DateTimeFormat;
            cells.Children.Clear();
            title.Text = ViewMode == CalendarViewMode.Month ? DisplayDate.ToString("MMMM yyyy") : DisplayDate.Year.ToString();
            Apply(title, new CalendarCell { Type = CalendarCellType.Title, Text = title.Text });
            if (ViewMode == CalendarViewMode.Year)
            {
                for (var month = 1; month <= 12; month++)
                {
                    var shown = new DateTime(DisplayDate.Year, month, 1);
                    var button = new Button { Text = format.GetAbbreviatedMonthName(month) };
                    button.Clicked += (sender, args) =>
                    {
                        DisplayDate = shown;
                        ViewMode = CalendarViewMode.Month;
                    };
                    cells.Children.Add(button, (month - 1) % 4, (month - 1) / 4);
                }
                return;
            }
            var first = new DateTime(DisplayDate.Year, DisplayDate.Month, 1);
            var start = first.AddDays(-(((int)first.DayOfWeek + 6) % 7));
            for (var column = 0; column < 7; column++)
            {
                var name = new Label { Text = format.GetAbbreviatedDayName((DayOfWeek)((column + 1) % 7)) };
                Apply(name, new CalendarCell { Type = CalendarCellType.Header, Text = name.Text });
                cells.Children.Add(name, column, 0);
            }
            var appointments = AppointmentsSource?.OfType<Appointment>().ToList();
            for (var index = 0; index < 42; index++)
            {
                var date = start.AddDays(index);
                var marks = appointments?.Count(appointment => appointment.StartDate.Date <= date && date <= appointment.EndDate.Date) ?? 0;
                var cell = new CalendarDayCell { Type = CalendarCellType.Day, Date = date, Text = date.Day.ToString(), IsFromCurrentMonth = date.Month == first.Month, IsToday = date == DateTime.Today, IsSelected = date == SelectedDate?.Date };
                // Appointment.Color and IsAllDay are never read here. Each appointment covering
                // the day adds one dot to the button text, so three overlapping appointments give
                // "5 •••", whereas Telerik's calendar draws appointments in their own Color.
                var day = new Button { Text = marks == 0 ? cell.Text : cell.Text + " " + new string('•', marks) };
                day.Clicked += (sender, args) =>
                {
                    SelectedDate = date;
                    if (date.Month != DisplayDate.Month || date.Year != DisplayDate.Year)
                    {
                        DisplayDate = date;
                    }
                };
                Apply(day, cell);
                cells.Children.Add(day, index % 7, 1 + index / 7);
            }
        }

        private void Apply(View view, CalendarCell cell)
        {
            var style = SetStyleForCell?.Invoke(cell);
            if (style == null)
            {
                return;
            }
            view.BackgroundColor = style.BackgroundColor;
            if (view is Button button)
            {
                button.TextColor = style.TextColor;
                button.FontAttributes = style.FontAttributes;
                if (style.FontSize > 0)
                {
                    button.FontSize = style.FontSize;
                }
                button.BorderColor = style.BorderColor;
                button.BorderWidth = style.BorderThickness.Left;
                button.Padding = style.Padding;
            }
            else if (view is Label label)
            {
                label.TextColor = style.TextColor;
                label.FontAttributes = style.FontAttributes;
                if (style.FontSize > 0)
                {
                    label.FontSize = style.FontSize;
                }
                label.Padding = style.Padding;
                label.HorizontalTextAlignment = style.HorizontalTextAlignment;
                label.VerticalTextAlignment = style.VerticalTextAlignment;
            }
        }
    }
}
