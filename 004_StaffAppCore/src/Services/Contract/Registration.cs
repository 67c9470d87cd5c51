/*
 * Request bodies for the planning-device uploads in IBackendService. The Registration base gives
 * each subclass a fixed Version string and an array of planning GUIDs, and the subclasses add
 * start, pause or resume, end, confirmation and feedback data. An end registration nests feedback
 * items, per-resource work times and invoice lines. Resource and invoice line entries are plain
 * classes outside this hierarchy.
 */
using System;

namespace StaffApp.Core.Services.Contract
{
    public class Registration
    {
        /// <summary>
        /// Getter-only with an initializer, so every instance of every subclass reports the same
        /// value and no caller can change it.
        /// </summary>
        public string Version { get; } = "1.0.0";

        public string[] PlanningGuids
        {
            get;
            // The internal setter lets only code in this assembly fill PlanningGuids; elsewhere it
            // is read-only and stays null until set from here.
            internal set;
        }
    }

    public class ConfirmPlanningSynchronizedRegistration : Registration
    {
    }

    public class StartTimeRegistration : Registration
    {
        public DateTime StartTime { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public Infrastructure.Shared.Enums.LocationCheckRegistrationProblem? LocationCheckProblem { get; set; }
        /// <summary>
        /// Feedback answers given at start travel nested in this array, and each element still
        /// inherits its own Version and PlanningGuids.
        /// </summary>
        public FeedbackItemRegistration[] FeedbackItems { get; set; }
    }

    /// <summary>
    /// Deriving from Registration lets the same type be posted on its own by UploadFeedbackPhoto
    /// and UploadSignature, as well as nested in start and end registrations.
    /// </summary>
    public class FeedbackItemRegistration : Registration
    {
        public string FeedbackItemGuid { get; set; }
        public string Value { get; set; }
        public string UniqueIdentifier { get; set; }
    }

    public class PauseResumeTimeRegistration : Registration
    {
        public DateTime Time { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
    }

    public class EndTimeRegistration : Registration
    {
        public DateTime WorkStartTime { get; set; }

        public DateTime WorkEndTime { get; set; }
        /// <summary>
        /// Total pause time kept apart from the start and end stamps, for example 00:30:00 for two
        /// 15-minute pauses.
        /// </summary>
        public TimeSpan WorkPauseTotalTime { get; set; }

        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        /// <summary>
        /// Nullable decimal here, while Planning.AmountPrepaid is a double, so copying one into the
        /// other needs an explicit conversion.
        /// </summary>
        public decimal? AmountPrepaid { get; set; }
        public Infrastructure.Shared.Enums.PaymentMethod PrepayMethod { get; set; }
        public Infrastructure.Shared.Enums.LocationCheckRegistrationProblem? LocationCheckProblem { get; set; }

        public FeedbackItemRegistration[] FeedbackItems { get; set; }
        public ResourceRegistration[] Resources { get; set; }
        public InvoiceLineRegistration[] InvoiceLines { get; set; }
    }

    /// <summary>
    /// Not a Registration subclass, so its entries carry no Version or PlanningGuids; PlanningGuid
    /// names the planning for each resource entry.
    /// </summary>
    public class ResourceRegistration
    {
        public string ResourceGuid { get; set; }
        public string PlanningGuid { get; set; }

        public string Name { get; set; }
        public Infrastructure.Shared.Enums.ResourceTypeEnum Type { get; set; }

        public DateTime WorkStartTime { get; set; }
        public DateTime WorkEndTime { get; set; }
        public TimeSpan WorkPauseTotalTime { get; set; }

        public bool IsAdded { get; set; }
    }

    public class InvoiceLineRegistration
    {
        public decimal Amount { get; set; }
        public string Description { get; set; }
        public decimal PriceExclVAT { get; set; }
        public string VATPercentageGuid { get; set; }
        /// <summary>
        /// Decimal here but double on InvoiceLine and VatCategory, so filling it from either one
        /// needs an explicit cast.
        /// </summary>
        public decimal VATPercentage { get; set; }
        public string Unit { get; set; }
        public string ProductGuid { get; set; }
        public int ProductType { get; set; }
        public string ReferenceGuid { get; set; }
    }
}
