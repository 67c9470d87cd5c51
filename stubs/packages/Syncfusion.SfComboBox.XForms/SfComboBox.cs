// Stand-in for Syncfusion.XForms.ComboBox.SfComboBox (not served by NuGet here).
// The choices (DataSource, shown by DisplayMemberPath) are offered in a picker. Picking one raises
// SelectionChanged with the item; in a multi-select mode each pick adds the item to the chosen ones
// (picking a chosen one again removes it) and the event carries them all as a List of object.
using System.Collections;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Syncfusion.XForms.ComboBox
{
    public class SfComboBox : ContentView
    {
        public static readonly BindableProperty DataSourceProperty = BindableProperty.Create(nameof(DataSource), typeof(IEnumerable), typeof(SfComboBox), null, propertyChanged: (b, o, n) => ((SfComboBox)b)._picker.ItemsSource = n as IList);

        public static readonly BindableProperty WatermarkProperty = BindableProperty.Create(nameof(Watermark), typeof(string), typeof(SfComboBox), null, propertyChanged: (b, o, n) => ((SfComboBox)b)._picker.Title = (string)n);

        private readonly Picker _picker = new Picker();
        private readonly List<object> _chosen = new List<object>();
        private string _displayMemberPath;

        public SfComboBox()
        {
            _picker.SelectedIndexChanged += OnPicked;
            Content = _picker;
        }

        public event System.EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public IEnumerable DataSource
        {
            get => (IEnumerable)GetValue(DataSourceProperty);
            set => SetValue(DataSourceProperty, value);
        }

        public string Watermark
        {
            get => (string)GetValue(WatermarkProperty);
            set => SetValue(WatermarkProperty, value);
        }

        public string DisplayMemberPath
        {
            get => _displayMemberPath;
            set
            {
                _displayMemberPath = value;
                _picker.ItemDisplayBinding = string.IsNullOrEmpty(value) ? null : new Binding(value);
            }
        }

        public MultiSelectMode MultiSelectMode { get; set; }

        public bool IsEditableMode { get; set; }

        public bool AllowFiltering { get; set; }

        public bool EnableSelectionIndicator { get; set; }

        private void OnPicked(object sender, System.EventArgs e)
        {
            var item = _picker.SelectedItem;
            if (MultiSelectMode == MultiSelectMode.None)
            {
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(item));
                return;
            }
            if (item == null)
            {
                return;
            }
            if (!_chosen.Remove(item))
            {
                _chosen.Add(item);
            }
            // The picker's own change ends first: a handler may replace the items it picks from.
            Device.BeginInvokeOnMainThread(() =>
            {
                _picker.SelectedIndex = -1;
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(new List<object>(_chosen)));
            });
        }
    }
}
