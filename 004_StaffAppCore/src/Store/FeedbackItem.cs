/*
 * Defines one feedback field with its label, field type, allowed values, sort index, location and
 * optional flag. It also records whether the field shows on the delivery note and links to a
 * contract category by GUID.
 */
namespace StaffApp.Core.Store
{
    public class FeedbackItem
    {
        public int Id { get; set; }
        public virtual string ReferenceGuid { get; set; }
        public string ContractCategoryGuid { get; set; }
        public string Label { get; set; }
        public FeedbackItemLocation Location { get; set; }
        public FeedbackItemFieldType FieldType { get; set; }
        public string[] PossibleValues { get; set; }
        public int SortIndex { get; set; }
        public bool IsOptional { get; set; }
        public bool ShowOnDeliveryNote { get; set; }
    }

}
