/*
 * Wraps a multi-line Editor with a label above it and a required marker below it, and strips typed
 * text down to an allowed set of characters. The value last committed by completing or leaving the
 * editor is kept in valueAfterCompletion. Value falls back to it whenever the editor text is
 * empty. Committing also moves the previous value into OldValue, validates when ErrorAfterCheck is
 * set and raises OnChangedAction.
 */
using System;
using System.Text.RegularExpressions;
using Com.Sage.AllaRix.Reusable.AppCommons;
using Xamarin.Forms;

namespace StaffApp.UIElements
{
    public class MultiLineTextInputElement : StandardRequiredBehaviorInputElement
    {
        protected readonly Editor editor;

        public bool IsReadOnly
        {
            get
            {
                return editor.IsReadOnly;
            }
            set
            {
                editor.IsReadOnly = value;
                // Only switching read-only on is handled further: the placeholder is cleared and
                // the label is shown, so the label becomes the caption. Switching it off leaves
                // both unchanged.
                if (value)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        editor.Placeholder = "";
                        label.IsVisible = true;
                    });
                }
            }

        }

        public override string LabelText
        {
            get
            {
                return label.Text;
            }
            set
            {
                label.Text = value;
                // The same text serves as the placeholder, so the caption appears inside the
                // editor while it is empty.
                editor.Placeholder = value;
            }
        }

        public override string Value
        {
            get
            {
                return string.IsNullOrEmpty(editor?.Text) ? 
                    valueAfterCompletion
                    : 
                    editor.Text;
            }
            set
            {
                OldValue = editor.Text;
                // This is stored at once, before the main-thread update writes the editor, so
                // Value already returns the new text in between.
                valueAfterCompletion = value;
                Device.BeginInvokeOnMainThread(() =>
                {
                    editor.Text = value;
                    label.IsVisible = !string.IsNullOrEmpty(editor.Text) || IsReadOnly;
                });
            }
        }

        /// <summary>
        /// Runs on both Completed and Unfocused, so one edit can pass through twice. The second
        /// pass copies the same text into OldValue.
        /// </summary>
        protected void OnCompleted(object sender, System.EventArgs e)
        {
            OldValue = valueAfterCompletion;
            valueAfterCompletion = editor.Text;
            label.IsVisible = !string.IsNullOrEmpty(editor.Text) || IsReadOnly;
            if (ErrorAfterCheck)
            {
                Check();
                UpdateErrorDisplay();
            }
            OnChangedAction?.Invoke();
        }


        public MultiLineTextInputElement() : base()
        {
            editor = new Editor
            {
                WidthRequest = 5000, //needed for iPad to prevent the cursor from being missing if the editor gets slim
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Entry)),
                TextColor = App.AccentedText,
                PlaceholderColor = App.SecondaryText,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Keyboard = Keyboard.Text, // so that special characters (e.g. for phone numbers) can be easily reached on mobile devices
                AutoSize = EditorAutoSizeOption.TextChanges
            };
            label.IsVisible = !string.IsNullOrEmpty(editor.Text);

            editor.Completed += OnCompleted;
            editor.Unfocused += OnCompleted;
            editor.TextChanged += (sender, args) =>
            {
                if (args?.NewTextValue != null)
                {
                    // Removes every run of characters outside the allowed set. Assigning the
                    // result raises TextChanged again, but that pass finds nothing left to remove.
                    editor.Text = Regex.Replace(args.NewTextValue, "[^\\wÄÖÜäöü€@!\"€§$%&/()=?^{\\[\\]}\\\\\\n*+~'#;:_,.\\-\\s×÷]+", "");
                }
            };

            if (Device.RuntimePlatform == Device.Android)
            {
                editor.Margin = new Thickness(0, -15, 0, 0);
            }

            elementLayout.Children.Add(label);
            elementLayout.Children.Add(editor);
            elementLayout.Children.Add(requiredMarker);
        }
    }
}
