/*
 * Maps contract option lists into store OptionList objects that hold only ReferenceGuid and
 * DisplayText, yielding them lazily in source order; a null input yields nothing.
 */
using System.Collections.Generic;

namespace StaffApp.Core.Services.Mappers
{
    using Store;

    public static class OptionListMapper
    {
        public static IEnumerable<OptionList> MapToStore(this IEnumerable<Contract.OptionList> optionListContracts)
        {
            if (optionListContracts == null)
            {
                yield break;
            }

            foreach (var optionListContract in optionListContracts)
            {
                yield return new OptionList
                {
                    ReferenceGuid = optionListContract.ReferenceGuid,
                    DisplayText = optionListContract.DisplayText
                };
            }
        }
    }
}
