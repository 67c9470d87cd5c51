using System;

namespace StaffApp.Core.Services.Contract
{
    /// <summary>
    /// Feedback question definition fetched from GetFeedbackItems; answers go back as
    /// FeedbackItemRegistration keyed by guid.
    /// </summary>
    public class FeedbackItem
    {
        public int Id { get; set; }
        public virtual string ReferenceGuid { get; set; }
        public string ContractCategoryGuid { get; set; }
        public string Label { get; set; }
        public int Location { get; set; } // Enum with possible values TopLeft, etc.
        public int FieldType { get; set; } // Enum with possible values BooleanField, TextField, NumberField, PhotoField, etc.
        /// <summary>
        /// Split on ';' to get the choices, so a choice itself cannot contain a semicolon.
        /// </summary>
        public string PossibleValues { get; set; } // Semicolon-seperated list of candidates. Only used when fieldType Selection is active.
        /// <summary>
        /// Questions are shown in ascending SortIndex order.
        /// </summary>
        public int SortIndex { get; set; } // Specifies order on mobiles
        public bool IsOptional { get; set; }
        public bool ShowOnDeliveryNote { get; set; }
    }
}
