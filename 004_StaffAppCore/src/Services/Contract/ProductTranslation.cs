/*
 * Translated text and unit for one product, keyed by product id and language key.
 */
namespace StaffApp.Core.Services.Contract
{
    public class ProductTranslation
    {
        public int ProductId { get; set; }

        public string LanguageKey { get; set; }

        public string TranslationText { get; set; }

        public string TranslationUnit { get; set; }
    }
}
