/*
 * A MenuItem whose Text is replaced by the translation for a positive TextId, and the translation
 * is reapplied whenever TextId or Text changes.
 */
using Com.Sage.AllaRix.Reusable.Localization;
using Xamarin.Forms;

namespace Com.Sage.AllaRix.Reusable.XamarinExtentions
{
    public class AutoTranslationMenuItem : MenuItem
    {
        public static readonly BindableProperty TextIdProperty = BindableProperty.Create(nameof(TextId), typeof(int), typeof(int), -1, BindingMode.TwoWay, null, null, null, null, null);

        public int TextId
        {
            get
            {
                return (int)base.GetValue(TextIdProperty);
            }

            set
            {
                base.SetValue(TextIdProperty, value);
            }
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            switch (propertyName)
            {
                case nameof(TextId):
                    // Writes the current stored value back to TextId unchanged, then refreshes the
                    // text.
                    TextId = (int)base.GetValue(TextIdProperty);
                    UpdateText();
                    break;
                case nameof(Text):
                    UpdateText();
                    break;
            }
        }

        private void UpdateText()
        {
            if (TextId > 0)
            {
                // The fallback is empty, so an id without a translation leaves Text as set. For a
                // known id, any Text assigned later is overwritten again by the translation.
                string translatedText = Language.GetTextById(TextId, "");

                if (!string.IsNullOrEmpty(translatedText))
                {
                    base.Text = translatedText;
                }
            }
        }
    }
}
