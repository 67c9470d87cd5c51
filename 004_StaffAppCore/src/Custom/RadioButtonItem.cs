/*
 * Wraps any object as one selectable radio row: it reads the row's text from a named property by
 * reflection and carries the selected flag, font size and colour. Each setter raises a change
 * notification only when the value really differs. Changing DisplayMember recomputes the cached
 * display value and announces both DisplayMember and Display.
 */
using System;
using System.Reflection;
using Infrastructure.Shared.Extensions;
using Xamarin.Forms;

namespace StaffApp.Core.Custom
{
	public class RadioButtonItem : NotifyPropertyChangedBase
	{
		private readonly object item;

		private bool isSelected;
		private object display;
		private string displayMember;

		private double fontSize;
		private Color textColor;


		public RadioButtonItem(object item, string displayMember, double fontSize, Color textColor)
		{
			this.item = item;
			this.displayMember = displayMember;
			// GetDisplay reads the item field, so item must be assigned before this call.
			display = GetDisplay(displayMember);
			this.fontSize = fontSize;
			this.textColor = textColor;
		}

		public string DisplayMember
		{
			get => displayMember;
			set
			{
				if (string.Equals(displayMember, value, StringComparison.Ordinal))
					return;

				displayMember = value;
				OnPropertyChanged(nameof(DisplayMember));
				// Display is derived and has no setter, so it is recomputed here and announced
				// separately after the member name changes.
				display = GetDisplay(displayMember);
				OnPropertyChanged(nameof(Display));
			}
		}


		/// <summary>
		/// extract the display member from the item based off a property name
		/// null item returns null; blank member or no readable matching member returns the item's text
		/// </summary>
		private object GetDisplay(string member)
		{
			if (item == null)
				return null;

			if (string.IsNullOrWhiteSpace(member))
				return item.ToString();

			// Example: with member "Name" and an item whose Name is "Ann", the result is "Ann".
			// With a misspelt "Nmae", no property is found and the item's ToString() is used
			// instead.
			var prop = item.GetType().GetProperty(member);
			if (prop == null || !prop.CanRead)
				return item.ToString();

			return prop.GetValue(item);
		}

		public bool IsSelected
		{
			get => isSelected;
			set
			{
				if (isSelected == value)
					return;

				isSelected = value;
				OnPropertyChanged(nameof(IsSelected));
			}
		}

		/// <summary>
		/// This is null when the item is null or when the chosen property's value is null.
		/// </summary>
		public string Display => display?.ToString();

		public object Item => item;


		public double FontSize
		{
			get => fontSize;
			set
			{
				if (fontSize == value)
					return;

				fontSize = value;
				OnPropertyChanged(nameof(FontSize));
			}
		}

		public Color TextColor
		{
			get => textColor;
			set
			{
				if (textColor == value)
					return;

				textColor = value;
				OnPropertyChanged(nameof(TextColor));
			}
		}
	}
}
