/*
 * Copies product translation contracts field by field into store translations, yielding them
 * lazily. A null input yields an empty sequence, which lets ProductMapper give every product a
 * translations list.
 */
using System.Collections.Generic;

namespace StaffApp.Core.Services.Mappers
{
    public static class ProductTranslationMapper
    {
        public static IEnumerable<Store.ProductTranslation> MapToStore(
            this IEnumerable<StaffApp.Core.Services.Contract.ProductTranslation> translationsContract)
        {
            // Ending the iterator here keeps a null input from throwing in the foreach.
            if (translationsContract == null)
            {
                yield break;
            }

            foreach (var translationContract in translationsContract)
            {
                yield return new Store.ProductTranslation
                {
                    ProductId = translationContract.ProductId,
                    LanguageKey = translationContract.LanguageKey,
                    TranslationText = translationContract.TranslationText,
                    TranslationUnit = translationContract.TranslationUnit
                };
            }
        }
    }
}
