/*
 * Single-line text input whose committed value is kept apart from the live Entry text. Value
 * returns valueAfterCompletion, which changes only when Value is assigned or when the Entry
 * completes or loses focus. Each text change is filtered through a character whitelist. On commit
 * the previous value moves to OldValue, the caption label shows only when there is text, and
 * validation and the change callback run. MaxLength is also exported through GetParametersToMatch
 * and Model.
 */
using Com.Sage.AllaRix.Reusable.AppCommons;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace StaffApp.UIElements
{
	public class SingleLineTextInputElement : StandardRequiredBehaviorInputElement
	{
		public override string LabelText
		{
			get => label.Text;
			set
			{
				label.Text = value;
				Entry.Placeholder = value;
			}
		}

		public int MaxLength
		{
			get => Entry.MaxLength;
			set => Entry.MaxLength = value;
		}

		public override string Value 
		{ 
			get => valueAfterCompletion; 

			set
			{
				// OldValue takes the text currently on screen here, not the previous committed
				// value as OnCompleted does.
				OldValue = Entry.Text;
				valueAfterCompletion = value;
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => Entry.Text = value);
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => label.IsVisible = !string.IsNullOrEmpty(Entry.Text));
			} 
		}

		protected virtual Entry Entry => entry;
		protected Entry entry;

		protected virtual void OnCompleted(object sender, EventArgs e)
		{
			// Completed and Unfocused both call this, so pressing return and then leaving the
			// field runs it twice, and the second pass sets OldValue equal to the new value.
			OldValue = valueAfterCompletion;
			valueAfterCompletion = Entry.Text;
			label.IsVisible = !string.IsNullOrEmpty(Entry.Text);

			if (ErrorAfterCheck)
			{
				Check();
				UpdateErrorDisplay();
			}

			OnChangedAction?.Invoke();
		}

		public SingleLineTextInputElement()
		{
            entry = new Entry()
            {
                WidthRequest = 5000,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Entry)),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                TextColor = App.AccentedText,
                PlaceholderColor = App.SecondaryText
            };

            label.IsVisible = !string.IsNullOrEmpty(Entry.Text);

			Entry.Completed += OnCompleted;
			Entry.Unfocused += OnCompleted;
			Entry.TextChanged += (object sender, TextChangedEventArgs args) =>
			{
				if (args?.NewTextValue != null)
				{
					//Xamarin's Keyboard type on Windows can't be controlled.
					//Therefor the Entry is filtered manually by this expression.
					Entry.Text = Regex.Replace(args.NewTextValue, "[^\\wÄÖÜäöü€@!\"€§$%&/()=?^{\\[\\]}\\\\\\n*+~'#;:_,.\\-\\s×÷]+", "");
				}
			};
			if(Device.RuntimePlatform == "Android")
			{
				//Negative margin prevents the Entry from being to low when left empty.
				Entry.Margin = new Thickness(0, -15, 0, 0);
			}
			elementLayout.Children.Add(label);
			elementLayout.Children.Add(Entry);
			elementLayout.Children.Add(requiredMarker);
		}

		public override Dictionary<string, string> GetParametersToMatch()
		{
			Dictionary<string, string> returnDict = base.GetParametersToMatch();
			returnDict.Add("MaxLength", MaxLength + "");
			return returnDict;
		}

		public override Models.DisplayfieldModel Model
		{
			get
			{
				Models.DisplayfieldModel model = base.Model;
				model.MaxLength = MaxLength;
				return model;
			}
		}
	}
}
