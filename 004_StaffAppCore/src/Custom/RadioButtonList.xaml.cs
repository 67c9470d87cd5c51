/*
 * Renders any enumerable as radio rows in the inner RadioList, wrapping each element in a
 * RadioButtonItem. Setting ItemsSource rebuilds the wrappers with the current DisplayMember,
 * FontSize and TextColor, optionally selects the first element, and sizes the list to its row
 * count. Later changes to those three settings are pushed onto the existing wrappers. SelectedItem
 * holds the underlying element, not the wrapper, and its handler sets the wrappers' IsSelected
 * flags to match. Tapping a row sets SelectedItem, and a converter maps each row's flag to an
 * image name.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using Infrastructure.Shared.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Custom
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RadioButtonList : ContentView
	{
		public static readonly BindableProperty ItemsSourceProperty =
			BindableProperty.Create("ItemsSource",
									typeof(IEnumerable),
									typeof(RadioButtonList),
									default(IEnumerable),
									BindingMode.OneWay,
									propertyChanged: itemsSourceChanged);

		private static void itemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
		{
			if (!(bindable is RadioButtonList control))
				return;

			// Current settings are copied into each new wrapper, because later setting changes
			// reach only wrappers that already exist.
			var displayMember = control.DisplayMember;
			var fontSize = control.FontSize;
			var textColor = control.TextColor;

			// A null source becomes an empty sequence, so the list is cleared instead of throwing.
			var enumerable = newValue as IEnumerable ?? Enumerable.Empty<object>();
			var source = enumerable.Cast<object>()
				.Select(x => new RadioButtonItem(x, displayMember, fontSize, textColor))
				.ToObservableCollection();

			control.RadioList.ItemsSource = source;

			// Auto-select first item
			if (control.AutoSelectFirst)
			{
				var firstItem = source.FirstOrDefault();
				// With an empty source, firstItem is null and the selection becomes null.
				control.SelectedItem = firstItem?.Item;
				// Called directly because the SelectedItem setter returns early when the value
				// equals the current one, for example the same first element as under the previous
				// source. The fresh wrappers would then never get their IsSelected flag.
				selectedItemChanged(control, null, control.SelectedItem);
			}

			// Example: a RowHeight of 40 with 3 items gives (40 + 1) * 3 = 123.
			control.RadioList.HeightRequest = (control.RadioList.RowHeight + 1) * source.Count;
		}

		public static readonly BindableProperty SelectedItemProperty =
			BindableProperty.Create("SelectedItem",
									typeof(object),
									typeof(RadioButtonList),
									default(object),
									BindingMode.TwoWay,
									propertyChanged: selectedItemChanged);

		private static void selectedItemChanged(BindableObject bindable, object oldValue, object newValue)
		{
			if (!(bindable is RadioButtonList control))
				return;

			// Falls back to an empty collection, so the loop does nothing when RadioList holds no
			// wrapper collection.
			var list = control.RadioList.ItemsSource as ObservableCollection<RadioButtonItem> ?? new ObservableCollection<RadioButtonItem>();

			foreach (var item in list)
			{
				// Matching uses the element's Equals, so every wrapper equal to the new value is
				// flagged. A null selection clears all flags, and wrappers around null elements
				// are never selected.
				if (item.Item != null && item.Item.Equals(newValue))
					item.IsSelected = true;
				else if (item.IsSelected)
					item.IsSelected = false;
			}
		}

		public static readonly BindableProperty DisplayMemberProperty =
			BindableProperty.Create("DisplayMember",
									typeof(string),
									typeof(RadioButtonList),
									default(string),
									BindingMode.OneWay,
									propertyChanged: displayMemberChanged);

		private static void displayMemberChanged(BindableObject bindable, object oldValue, object newValue)
		{
			if (!(bindable is RadioButtonList control))
				return;

			var str = newValue as string;
			if (string.Equals(str, oldValue as string))
				return;

			var list = control.RadioList.ItemsSource as ObservableCollection<RadioButtonItem> ?? new ObservableCollection<RadioButtonItem>();

			foreach (var item in list)
				item.DisplayMember = str;
		}

		/// <summary>
		/// Defaults to true. It is read only when ItemsSource changes, so turning it on later does
		/// not select anything.
		/// </summary>
		public static readonly BindableProperty AutoSelectFirstProperty =
			BindableProperty.Create("AutoSelectFirst",
									typeof(bool),
									typeof(RadioButtonList),
									true,
									BindingMode.OneWay);

		public static readonly BindableProperty FontSizeProperty =
			BindableProperty.Create("FontSize",
									typeof(double),
									typeof(RadioButtonList),
									14.0,
									BindingMode.OneWay,
									propertyChanged: fontSizeChanged);

		private static void fontSizeChanged(BindableObject bindable, object oldValue, object newValue)
		{
			if (!(bindable is RadioButtonList control))
				return;

			if (!(newValue is double fontSize))
				throw new ArgumentException($"The given fontsize [{newValue}] for the {nameof(RadioButtonList)} is not a double.", nameof(newValue));

			var old = (double)oldValue;

			// A size equal to the old one within double.Epsilon changes nothing on the wrappers.
			if (Math.Abs(fontSize - old) <= double.Epsilon)
				return;

			var list = control.RadioList.ItemsSource as ObservableCollection<RadioButtonItem> ?? new ObservableCollection<RadioButtonItem>();

			foreach (var item in list)
				item.FontSize = fontSize;
		}

		public static readonly BindableProperty TextColorProperty = BindableProperty.Create(
			"TextColor",
			typeof(Color),
			typeof(RadioButtonList),
			Color.FromHex("#61000000"),
			propertyChanged: textColorChanged);

		private static void textColorChanged(BindableObject bindable, object oldValue, object newValue)
		{
			if (!(bindable is RadioButtonList control))
				return;

			if (!(newValue is Color color))
				throw new ArgumentException($"The given Color [{newValue}] for the {nameof(RadioButtonList)} is not a Color or is not convertable to a Color.", nameof(newValue));

			var old = (Color)oldValue;

			// Only a colour that differs from the old one is pushed to the wrappers.
			if (color.Equals(old))
				return;

			var list = control.RadioList.ItemsSource as ObservableCollection<RadioButtonItem> ?? new ObservableCollection<RadioButtonItem>();

			foreach (var item in list)
				item.TextColor = color;
		}

		public IEnumerable ItemsSource
		{
			get => (IEnumerable)GetValue(ItemsSourceProperty);
			set
			{
				// Each wrapper setter skips SetValue when the new value equals the current one, so
				// the change handlers run only on real changes.
				if (Equals(ItemsSource, value))
					return;

				SetValue(ItemsSourceProperty, value);
				OnPropertyChanged(nameof(ItemsSource));
			}
		}

		public object SelectedItem
		{
			get => GetValue(SelectedItemProperty);
			set
			{
				if (Equals(SelectedItem, value))
					return;

				SetValue(SelectedItemProperty, value);
				OnPropertyChanged(nameof(SelectedItem));
			}
		}

		public string DisplayMember
		{
			get => (string)GetValue(DisplayMemberProperty);
			set
			{
				if (string.Equals(DisplayMember, value))
					return;

				SetValue(DisplayMemberProperty, value);
				OnPropertyChanged(nameof(DisplayMember));
			}
		}

		public bool AutoSelectFirst
		{
			get => (bool)GetValue(AutoSelectFirstProperty);
			set
			{
				if (AutoSelectFirst == value)
					return;

				SetValue(AutoSelectFirstProperty, value);
				OnPropertyChanged(nameof(AutoSelectFirst));
			}
		}

		public double FontSize
		{
			get => (double)GetValue(FontSizeProperty);
			set
			{
				if (FontSize == value)
					return;

				SetValue(FontSizeProperty, value);
				OnPropertyChanged(nameof(FontSize));
			}
		}

		public Color TextColor
		{
			get => (Color)GetValue(TextColorProperty);
			set
			{
				if (TextColor == value)
					return;

				SetValue(TextColorProperty, value);
				OnPropertyChanged(nameof(TextColor));
			}
		}

		public RadioButtonList()
		{
			InitializeComponent();

			// Starts with an empty wrapper collection, so the change handlers' casts find the
			// expected type even before any ItemsSource is set.
			RadioList.ItemsSource = new ObservableCollection<RadioButtonItem>();
			RadioList.SelectedItem = null;

			RadioList.ItemSelected += RadioList_ItemSelected;
		}

		private void RadioList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			// While the control is disabled, taps leave SelectedItem unchanged.
			if (!IsEnabled)
				return;

			// Capture the selected item
			if (e.SelectedItem is RadioButtonItem item)
				SelectedItem = item.Item;

			(sender as ListView).SelectedItem = null;
		}
	}

	#region RadioList Converter

	/// <summary>
	/// Maps true to "radio_checked.png", false to "radio_unchecked.png" and any non-bool value to
	/// null. It works one way only.
	/// </summary>
	public class SelectedRadioButtonImageConverter : IValueConverter
	{
		public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value is bool)
			{
				if (!(bool)value)
					return "radio_unchecked.png";
				else
					return "radio_checked.png";
			}

			return null;
		}

		public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new System.NotSupportedException();
		}
	}

	#endregion
}
