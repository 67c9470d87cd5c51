/*
 * Holds flags for which kinds of data are present: configuration, global configuration, feedback
 * items, profile picture, products, product labels, VAT categories and resources. Clone gives
 * copies, as CachedItemStore needs.
 */
using System;

namespace StaffApp.Core.Store
{
    public class DayState : ICloneable
    {
        public bool HasInitialConfig { get; set; }
        public bool HasInitialGlobalConfig { get; set; }
        public bool HasInitialFeedbackItems { get; set; }
        public bool HasProfilePicture { get; set; }
        public bool HasProducts { get; set; }
        public bool HasProductLabels { get; set; }
        public bool HasVATCategories { get; set; }
        public bool HasResources { get; set; }

        /// <summary>
        /// Copies all eight flags into a new instance. A flag added to the class must also be added
        /// here, or every clone resets it to false.
        /// </summary>
        public object Clone()
        {
            return new DayState
            {
                HasInitialConfig = this.HasInitialConfig,
                HasProfilePicture = this.HasProfilePicture,
                HasInitialFeedbackItems = this.HasInitialFeedbackItems,
                HasResources = this.HasResources,
                HasProducts = this.HasProducts,
                HasVATCategories = this.HasVATCategories,
                HasProductLabels = this.HasProductLabels,
                HasInitialGlobalConfig = this.HasInitialGlobalConfig,
            };
        }
    }
}
