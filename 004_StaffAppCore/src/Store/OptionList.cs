/*
 * Pairs a reference GUID with display text for one selectable option.
 */
namespace StaffApp.Core.Store
{
    public class OptionList
    {
        public string ReferenceGuid { get; set; }
        public string DisplayText { get; set; }
    }
}
