/*
 * Converts contract localization entries into store Localization objects, copying Id, Key,
 * Language and LocalizedText for each entry in order. The mapping is deferred until enumeration,
 * and a null source produces an empty sequence.
 */
using System.Collections.Generic;

namespace StaffApp.Core.Services.Mappers
{
    using Store;

    public static class LocalizationMapper
    {
        public static IEnumerable<Localization> MapToStore(this IEnumerable<Contract.Localization> localizationContracts)
        {
            if (localizationContracts == null)
            {
                yield break;
            }

            foreach (var localizationContract in localizationContracts)
            {
                yield return new Localization
                {
                    Id = localizationContract.Id,
                    Key = localizationContract.Key,
                    Language = localizationContract.Language,
                    LocalizedText = localizationContract.LocalizedText
                };
            }
        }
    }
}
