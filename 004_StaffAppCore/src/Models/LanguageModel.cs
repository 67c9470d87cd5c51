/*
 * Describes one selectable language with an integer code, a native display name and a two-letter
 * culture name, all fixed at construction. Values other than Dutch, English and French fall back
 * to the Dutch name and "nl".
 */
using Infrastructure.Shared.Enums;
using Infrastructure.Shared.Extensions;
using Xamarin.Forms;

namespace StaffApp.Core.Models
{
    public class LanguageModel: NotifyPropertyChangedBase
    {
        private readonly LanguageEnum _language;

        public LanguageModel(LanguageEnum lang)
        {
            _language = lang;

            // The enum's underlying integer, so it follows the enum's numbering.
            LanguageCode = (int) lang;
            Language = ResolveLanguage();
            // Both resolvers switch on _language, so it must be assigned before they run.
            CultureName = ResolveCultureName();
        }

        public int LanguageCode { get; }

        /// <summary>
        /// Starts transparent and notifies only on change; it is the only mutable property.
        /// </summary>
        private Color _selectedColor = Color.Transparent;
        public Color SelectedColor
        {
            get => _selectedColor;
            set
            {
                if (_selectedColor == value) return;
                _selectedColor = value;
                OnPropertyChanged(nameof(SelectedColor));
            }
        }

        public string CultureName { get; }

        public string Language { get; }

        private string ResolveLanguage()
        {
            switch(_language)
            {
                case LanguageEnum.Dutch:
                    return "Nederlands";
                case LanguageEnum.English:
                    return "English";
                case LanguageEnum.French:
                    return "Français";
                default:
                    return "Nederlands";
            }
        }

        private string ResolveCultureName()
        {
            switch (_language)
            {
                case LanguageEnum.Dutch:
                    return "nl";
                case LanguageEnum.English:
                    return "en";
                case LanguageEnum.French:
                    return "fr";
                default:
                    return "nl";
            }
        }
    }
}
