/*
 * Wraps one source object with the check state, font size and text colour a check box row binds
 * to, and reads its display text by reflection from the property named by DisplayMember. Each
 * setter ignores an unchanged value and otherwise raises a change notification. Display has no
 * backing field, so changing DisplayMember also notifies Display.
 */
using System;
using Infrastructure.Shared.Extensions;
using Xamarin.Forms;

namespace StaffApp.Core.Custom
{
	/// <summary>
	/// Wraps one source object with the state a check box row binds to.
	/// </summary>
	public class CheckBoxItem : NotifyPropertyChangedBase
	{
		private bool isChecked;
		private string displayMember;
		private double fontSize;
		private Color textColor;

		public CheckBoxItem(object item, string displayMember, double fontSize, Color textColor)
		{
			Item = item;
			this.displayMember = displayMember;
			this.fontSize = fontSize;
			this.textColor = textColor;
		}

		public object Item { get; }

		/// <summary>
		/// The item's property named by DisplayMember; the item's text when no readable property has
		/// that name.
		/// </summary>
		public string Display
		{
			get
			{
				// A blank DisplayMember or a null Item skips the property lookup.
				var prop = string.IsNullOrWhiteSpace(displayMember) ? null : Item?.GetType().GetProperty(displayMember);
				// A readable property whose value is null gives null, not the item's own text.
				return prop != null && prop.CanRead ? prop.GetValue(Item)?.ToString() : Item?.ToString();
			}
		}

		public string DisplayMember
		{
			get => displayMember;
			set
			{
				// The comparison is ordinal, so "name" and "Name" count as different members and
				// raise notifications.
				if (string.Equals(displayMember, value, StringComparison.Ordinal))
					return;

				displayMember = value;
				OnPropertyChanged(nameof(DisplayMember));
				OnPropertyChanged(nameof(Display));
			}
		}

		public bool IsChecked
		{
			get => isChecked;
			set
			{
				if (isChecked == value)
					return;

				isChecked = value;
				OnPropertyChanged(nameof(IsChecked));
			}
		}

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
