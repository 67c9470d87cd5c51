/*
 * Converts contract feedback items into store FeedbackItem objects lazily. It casts the numeric
 * field type and location to their store enums and splits the possible-values string into an
 * array.
 */
using System.Collections.Generic;

namespace StaffApp.Core.Services.Mappers
{
    using Store;

    public static class FeedbackItemMapper
    {
        public static IEnumerable<Store.FeedbackItem> MapToStore(this IEnumerable<Contract.FeedbackItem> feedbackItemContracts)
        {
            if (feedbackItemContracts == null)
            {
                // After enumeration starts, a null source gives an empty sequence.
                yield break;
            }

            foreach (var feedbackItemContract in feedbackItemContracts)
            {
                // The enum casts do not check range, so an undefined number stays an undefined
                // enum value. PossibleValues is never null: "Yes;No" gives two entries, "a;;b"
                // gives three with an empty middle one, and blank text gives an empty array.
                yield return new Store.FeedbackItem
                {
                    ContractCategoryGuid = feedbackItemContract.ContractCategoryGuid,
                    FieldType = (FeedbackItemFieldType)feedbackItemContract.FieldType,
                    Id = feedbackItemContract.Id,
                    IsOptional = feedbackItemContract.IsOptional,
                    Label = feedbackItemContract.Label,
                    Location = (FeedbackItemLocation)feedbackItemContract.Location,
                    PossibleValues = !string.IsNullOrWhiteSpace(feedbackItemContract.PossibleValues)
                                         ? feedbackItemContract.PossibleValues.Split(';')
                                         : new string[] { },
                    ReferenceGuid = feedbackItemContract.ReferenceGuid,
                    ShowOnDeliveryNote = feedbackItemContract.ShowOnDeliveryNote,
                    SortIndex = feedbackItemContract.SortIndex
                };
            }
        }
    }
}
