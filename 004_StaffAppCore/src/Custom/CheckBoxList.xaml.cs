/*
 * Shows a list of checkable rows that wrap arbitrary objects, and keeps a caller-supplied
 * collection of checked objects in step with taps. Setting ItemsSource rebuilds the CheckBoxItem
 * wrappers in the inner CheckList and checks those whose Item equals an entry in CheckedItems.
 * Setting CheckedItems later clears every mark and applies them again. A tap toggles the row, adds
 * or removes its Item in CheckedItems when that is an IList, and clears the selection so the same
 * row can be tapped again. DisplayMember, FontSize and TextColor are copied into each wrapper when
 * it is built and pushed to existing wrappers when they change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Infrastructure.Shared.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Custom
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CheckBoxList : ContentView
	{
		public CheckBoxList ()
		{
			this.InitializeComponent ();

			// An empty collection here lets the property-changed handlers, which cast
			// CheckList.ItemsSource to IEnumerable<CheckBoxItem>, iterate before ItemsSource is
			// ever set.
			this.CheckList.ItemsSource = new ObservableCollection<CheckBoxItem>();
			this.CheckList.SelectedItem = null;
            this.CheckList.SelectionChanged += CheckList_OnCollectionViewSelectionChanged;
        }

        public event EventHandler<ItemVisibilityEventArgs> ItemAppearing;

		private void CheckList_OnCollectionViewSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// When disabled, the tap is ignored and the selection is left as it is.
			if (!this.IsEnabled)
				return;
			if (!(e.CurrentSelection.FirstOrDefault() is CheckBoxItem checkBoxItem))
				return;

			checkBoxItem.IsChecked = !checkBoxItem.IsChecked;
			// If CheckedItems is null or not an IList, only the row's checked state changes and
			// nothing is recorded.
			if (!(this.CheckedItems is IList checkedItems))
			{
				((CollectionView) sender).SelectedItem = null;
				return;
			}

			// A row whose IsChecked was false becomes true here and its Item is appended; a second
			// tap sets it false and removes that Item.
			if (checkBoxItem.IsChecked)
				checkedItems.Add(checkBoxItem.Item);
			else
				checkedItems.Remove(checkBoxItem.Item);

			((CollectionView) sender).SelectedItem = null;
		}

        private void CheckList_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
			// Raises the event with this control as sender rather than the inner list.
			ItemAppearing?.Invoke(this, new ItemVisibilityEventArgs(e.Item, e.ItemIndex));
		}

		public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(CheckBoxList), null, BindingMode.OneWay, propertyChanged: itemsSourceChanged);

		private static bool IsEqual(object left, object right)
		{
			if (left == null)
				return right == null;
			if (right == null)
				return false;
			return left.Equals(right);
		}

		private static void itemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var checkBoxList = bindable as CheckBoxList;
			if (checkBoxList == null)
				return;

			var displayMember = checkBoxList.DisplayMember;
			var fontSize = checkBoxList.FontSize;
			var textColor = checkBoxList.TextColor;

			// A null or non-enumerable value gives an empty list, so the requested height below
			// becomes 0.
			var source = newValue as IEnumerable ?? Enumerable.Empty<object>();
			var checkboxItems = source.Cast<object>().Select(x => new CheckBoxItem(x, displayMember, fontSize, textColor)).ToObservableCollection();
			checkBoxList.CheckList.ItemsSource = checkboxItems;

			foreach (var checkedItem in checkBoxList.CheckedItems ?? Enumerable.Empty<object>())
			{
				// IsEqual treats two nulls as equal, and FirstOrDefault marks only the first
				// matching wrapper, so later duplicate items stay unchecked.
				var toCheck = checkboxItems.FirstOrDefault(x => IsEqual(x.Item, checkedItem));
				if (toCheck != null)
					toCheck.IsChecked = true;
			}

			// The height is a fixed 40 units per row rather than measured; for example, 5 items
			// request a height of 200.
			checkBoxList.CheckList.HeightRequest = 40 * checkboxItems.Count;
		}

		public IEnumerable ItemsSource
		{
			get => (IEnumerable) GetValue(ItemsSourceProperty);
			set
			{
				// Assigning the same collection instance does not rebuild the rows, even if its
				// contents changed.
				if (Equals(ItemsSource, value))
					return;

				SetValue(ItemsSourceProperty, value);
				OnPropertyChanged();
			}
		}

		public static readonly BindableProperty CheckedItemsProperty = BindableProperty.Create(nameof(CheckedItems), typeof(IEnumerable), typeof(CheckBoxList), null, BindingMode.OneWay, propertyChanged: checkedItemsChanged);

		private static void checkedItemsChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var checkBoxList = bindable as CheckBoxList;
			if (checkBoxList == null)
				return;

			var source = newValue as IEnumerable ?? Enumerable.Empty<object>();

			// Only the wrappers' IsChecked flags change; the CheckedItems collection itself is not
			// modified.
			var checkboxItems = checkBoxList.CheckList.ItemsSource as IEnumerable<CheckBoxItem> ?? Enumerable.Empty<CheckBoxItem>();
			foreach (var checkboxItem in checkboxItems)
			{
				checkboxItem.IsChecked = false;
			}

			// Entries that match no wrapper are skipped without error.
			foreach (var checkedItem in source)
			{
				var toCheck = checkboxItems.FirstOrDefault(x => IsEqual(x.Item, checkedItem));
				if (toCheck != null)
					toCheck.IsChecked = true;
			}
		}

		public IEnumerable CheckedItems
		{
			get => (IEnumerable) GetValue(CheckedItemsProperty);
			set
			{
				if (Equals(CheckedItems, value))
					return;

				SetValue(CheckedItemsProperty, value);
				OnPropertyChanged();
			}
		}

		public static readonly BindableProperty DisplayMemberProperty = BindableProperty.Create(nameof(DisplayMember), typeof(string), typeof(CheckBoxList), null, BindingMode.OneWay, propertyChanged: displayMemberChanged);

		private static void displayMemberChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var checkBoxList = bindable as CheckBoxList;
			if (checkBoxList == null)
				return;

			var value = newValue as string;
			var old = oldValue as string;
			// Assigning the same name again leaves the wrappers untouched.
			if (string.Equals(value, old))
				return;

			foreach (var checkItem in checkBoxList.CheckList.ItemsSource as IEnumerable<CheckBoxItem> ?? Enumerable.Empty<CheckBoxItem>())
			{
				checkItem.DisplayMember = value;
			}
		}

		public string DisplayMember
		{
			get => (string) GetValue(DisplayMemberProperty);
			set
			{
				if (string.Equals(DisplayMember, value, StringComparison.Ordinal))
					return;

				SetValue(DisplayMemberProperty, value);
				OnPropertyChanged();
			}
		}

		public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(CheckBoxList), 14d, BindingMode.OneWay, propertyChanged: fontSizeChanged);

		private static void fontSizeChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var checkBoxList = bindable as CheckBoxList;
			if (checkBoxList == null)
				return;

			// Any value that is not a double throws instead of being ignored.
			if (!(newValue is double size))
			{
				throw new ArgumentException($"The given fontsize [{newValue}] for the {nameof(CheckBoxList)} is not a double.", nameof(newValue));
			}

			var old = (double) oldValue;
			// Because the tolerance is double.Epsilon, only an effectively identical size skips
			// the update.
			if (Math.Abs(size - old) <= double.Epsilon)
				return;

			foreach (var checkItem in checkBoxList.CheckList.ItemsSource as IEnumerable<CheckBoxItem> ?? Enumerable.Empty<CheckBoxItem>())
            {
				checkItem.FontSize = size;
			}
		}

		public double FontSize
		{
			get => (double) GetValue(FontSizeProperty);
			set
			{
				if (FontSize == value)
					return;

				SetValue(FontSizeProperty, value);
				OnPropertyChanged();
			}
		}

		public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(CheckBoxList), Color.FromHex("#61000000"), BindingMode.OneWay, propertyChanged: textColorChanged);

		private static void textColorChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var checkBoxList = bindable as CheckBoxList;
			if (checkBoxList == null)
				return;

			if (!(newValue is Color color))
			{
				throw new ArgumentException($"The given Color [{newValue}] for the {nameof(CheckBoxList)} is not a Color or is not convertable to a Color.", nameof(newValue));
			}

			var old = (Color) oldValue;
			// An unchanged color leaves the wrappers untouched.
			if (Equals(color, old))
				return;

			foreach (var checkItem in checkBoxList.CheckList.ItemsSource as IEnumerable<CheckBoxItem> ?? Enumerable.Empty<CheckBoxItem>())
			{
				checkItem.TextColor = color;
			}
		}

		public Color TextColor
		{
			get => (Color) GetValue(TextColorProperty);
			set
			{
				if (TextColor == value)
					return;

				SetValue(TextColorProperty, value);
				OnPropertyChanged();
			}
		}
	}
}
