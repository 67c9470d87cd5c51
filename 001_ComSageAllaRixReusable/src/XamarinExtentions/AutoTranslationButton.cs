/*
 * A Button whose text can come from a translation id and can be upper-cased and padded with
 * spaces. A change to TextId, Text, UpperCase, LeadingSpaces or TrailingSpaces calls UpdateText.
 * UpdateText looks up the text with the first non-empty Text as the fallback, transforms it, and
 * writes it back to Text. That write re-enters through the Text case, and the second pass yields
 * the same string.
 */
using System;
using Com.Sage.AllaRix.Reusable.Localization;
using Xamarin.Forms;

namespace Com.Sage.AllaRix.Reusable.XamarinExtentions
{
    public class AutoTranslationButton : Button
    {
        /// <summary>
        /// Holds the first non-empty Text value seen. It is passed as the fallback to every lookup
        /// and is not replaced later, not even by the text that UpdateText writes back.
        /// </summary>
        private string defaultText;
        /// <summary>
        /// The default of -1 means no translation, because UpdateText only looks up ids greater
        /// than zero.
        /// </summary>
        public static readonly BindableProperty TextIdProperty = BindableProperty.Create(nameof(TextId), typeof(int), typeof(int),  -1, BindingMode.TwoWay, null, null, null, null, null);
        public static readonly BindableProperty UpperCaseProperty = BindableProperty.Create(nameof(UpperCase), typeof(bool), typeof(bool), false, BindingMode.TwoWay, null, null, null, null, null);
        public static readonly BindableProperty LeadingSpacesProperty = BindableProperty.Create(nameof(LeadingSpaces), typeof(int), typeof(int), 0, BindingMode.TwoWay, null, null, null, null, null);
        public static readonly BindableProperty TrailingSpacesProperty = BindableProperty.Create(nameof(TrailingSpaces), typeof(int), typeof(int), 0, BindingMode.TwoWay, null, null, null, null, null);

        public int TextId
        {
            get { return (int)base.GetValue(TextIdProperty); }
            set { base.SetValue(TextIdProperty, value); }
        }

        public bool UpperCase
        {
            get { return (bool)base.GetValue(UpperCaseProperty); }
            set { base.SetValue(UpperCaseProperty, value); }
        }

        public int LeadingSpaces
        {
            get { return (int)base.GetValue(LeadingSpacesProperty); }
            set { base.SetValue(LeadingSpacesProperty, value); }
        }

        public int TrailingSpaces
        {
            get { return (int)base.GetValue(TrailingSpacesProperty); }
            set { base.SetValue(TrailingSpacesProperty, value); }
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            switch (propertyName)
            {
                case nameof(TextId):
                    UpdateText();
                    break;
                case nameof(Text):
                    if (string.IsNullOrEmpty(defaultText))
                    {
                        defaultText = base.Text;
                    }
                    UpdateText();
                    break;
                case nameof(UpperCase):
                    UpdateText();
                    break;
                case nameof(LeadingSpaces):
                    UpdateText();
                    break;
                case nameof(TrailingSpaces):
                    UpdateText();
                    break;
            }
        }

        private void UpdateText()
        {
            string translatedText = null;
            if (TextId > 0)
            {
                translatedText = Language.GetTextById(TextId, defaultText);
            }

            // When the id is not positive or the lookup returns empty, the current Text is used,
            // so upper-casing and padding still apply to plain text.
            if (string.IsNullOrEmpty(translatedText))
            {
                translatedText = base.Text;
            }

            // With no translation and no Text, the button is left untouched.
            if (translatedText == null)
            {
                return;
            }

            if (UpperCase)
            {
                translatedText = translatedText.ToUpper();
            }

            // Trimming before padding keeps repeated updates from piling up spaces. For example,
            // "ok" with UpperCase, 2 leading and 1 trailing gives "  OK " on every pass.
            translatedText = translatedText.Trim();

            if (LeadingSpaces > 0)
            {
                translatedText = translatedText.PadLeft(translatedText.Length + LeadingSpaces);
            }

            if (TrailingSpaces > 0)
            {
                translatedText = translatedText.PadRight(translatedText.Length + TrailingSpaces);
            }

            base.Text = translatedText;
        }
    }
}
