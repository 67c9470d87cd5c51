/*
 * A Label that replaces its Text with the translation for a positive TextId. The first non-empty
 * Text is kept as the lookup fallback, and the lookup is repeated whenever TextId or Text changes.
 */
using Com.Sage.AllaRix.Reusable.Localization;
using Xamarin.Forms;

namespace Com.Sage.AllaRix.Reusable.XamarinExtentions
{
    public class AutoTranslationLabel : Label
    {
        public static readonly BindableProperty TextIdProperty = BindableProperty.Create(nameof(TextId), typeof(int), typeof(int),  -1, BindingMode.TwoWay, null, null, null, null, null);
        private string defaultText;

        public int TextId
        {
            get { return (int)base.GetValue(TextIdProperty); }
            set { base.SetValue(TextIdProperty, value); }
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
                    // Only the first non-empty Text is kept, so the translated text written back
                    // later does not become the fallback.
                    if (string.IsNullOrEmpty(defaultText))
                    {
                        defaultText = base.Text;
                    }
                    UpdateText();
                    break;
            }
        }

        private void UpdateText()
        {
            if (TextId > 0)
            {
                string translatedText = Language.GetTextById(TextId, defaultText);

                // An empty lookup result leaves the current Text as it is instead of blanking the
                // label.
                if (!string.IsNullOrEmpty(translatedText))
                {
                    base.Text = translatedText;
                }
            }
        }
    }
}
