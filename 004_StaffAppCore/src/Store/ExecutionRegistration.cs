/*
 * Models what is registered while one or more plannings are carried out. That covers start and
 * stop data with feedback items, invoice lines and resources, pause and resume events, and a
 * confirmation step, and each part has its own IsSynced flag. Two computed flags combine the part
 * flags with the photo and signature feedback items to give an overall sync state. Extension
 * methods expand photo feedback into one item per photo. Other extension methods turn plannings
 * into rows, one per assigned employee, material and vehicle.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace StaffApp.Core.Store
{
    public class ExecutionRegistration
    {
        /// <summary>
        /// Joins the planning GUIDs with semicolons. For example, GUIDs a and b give
        /// "ExecutionRegistration For a;b". Without GUIDs, the default type name is returned.
        /// </summary>
        public override string ToString()
        {
            return PlanningGuids == null ? base.ToString() : "ExecutionRegistration For " + string.Join(";", PlanningGuids);
        }
        public string[] PlanningGuids { get; set; }

        /// <summary>
        /// Start, stop and confirmation parts are created with the registration and default to
        /// synced, and their lists start empty. A new registration therefore counts as synced until
        /// some part or item is marked unsynced.
        /// </summary>
        public StartWorkExecutionRegistration StartExecution { get; set; } = new StartWorkExecutionRegistration();
        public StopWorkExecutionRegistration StopExecution { get; set; } = new StopWorkExecutionRegistration();
        public ConfirmPlanningSynchronizedRegistration ConfirmPlanningSynchronized { get; set; } = new ConfirmPlanningSynchronizedRegistration();
        public DateTime? WorkPauseStartTime { get; set; }
        public TimeSpan WorkPauseTotalTime { get; set; }
        public List<PauseResumeWorkExecutionRegistration> PauseResumeExecution { get; set; } = new List<PauseResumeWorkExecutionRegistration>();

        /// <summary>
        /// True when start and stop are synced, every photo and signature feedback item of both is
        /// synced, and every pause/resume event is synced. A null pause/resume list counts as
        /// synced. Other feedback items are covered only by the start and stop flags.
        /// </summary>
        public bool DeliveryNoteIsReadyToBeSent
        {
            get
            {
                return StartExecution.IsSynced && StopExecution.IsSynced && StartExecution.ComplexFeedbackItems.All(fbi => fbi.IsSynced)
                  && StopExecution.ComplexFeedbackItems.All(fbi => fbi.IsSynced)
                  && (PauseResumeExecution == null || PauseResumeExecution.All(pr => pr.IsSynced));
            }
        }

        /// <summary>
        /// Adds the planning confirmation on top of the delivery note check.
        /// </summary>
        public bool IsSynced => ConfirmPlanningSynchronized.IsSynced && DeliveryNoteIsReadyToBeSent;
        public bool Pending { get; set; }
        public bool SmsSent { get; set; }
    }
    public class StopWorkExecutionRegistration
    {
        /// <summary>
        /// Starts as true, like the other parts, so an untouched stop part does not hold back the
        /// sync state.
        /// </summary>
        public bool IsSynced { get; set; } = true;
        public List<FeedbackItemRegistration> FeedbackItems { get; set; } = new List<FeedbackItemRegistration>();
        public List<InvoiceLineRegistration> InvoiceLines { get; set; } = new List<InvoiceLineRegistration>();
        public List<ResourceExecutionRegistration> Resources { get; set; } = new List<ResourceExecutionRegistration>();
        public decimal? AmountPrepaid { get; set; }
        public Infrastructure.Shared.Enums.PaymentMethod? PrepaymentMethod { get; set; }
        public DateTime? WorkEndTime { get; set; }
        public Infrastructure.Shared.Helpers.Coordinates Location { get; set; }
        public Infrastructure.Shared.Enums.LocationCheckRegistrationProblem? LocationCheckProblem { get; set; }

        /// <summary>
        /// Splits FeedbackItems by field type. Photos and signatures are complex, and any other
        /// type is simple. Both are deferred queries, so they are evaluated again on each
        /// enumeration.
        /// </summary>
        public IEnumerable<FeedbackItemRegistration> SimpleFeedbackItems => FeedbackItems.Where(fbi =>
                fbi.FieldType != FeedbackItemFieldType.Photos && fbi.FieldType != FeedbackItemFieldType.Signature
            );
        public IEnumerable<FeedbackItemRegistration> ComplexFeedbackItems => FeedbackItems.Where(fbi =>
            fbi.FieldType == FeedbackItemFieldType.Photos || fbi.FieldType == FeedbackItemFieldType.Signature
        );
    }
    public class StartWorkExecutionRegistration
    {
        public List<FeedbackItemRegistration> FeedbackItems { get; set; } = new List<FeedbackItemRegistration>();
        public bool IsSynced { get; set; } = true;
        public DateTime? WorkStartTime { get; set; }
        public Infrastructure.Shared.Helpers.Coordinates Location { get; set; }
        public Infrastructure.Shared.Enums.LocationCheckRegistrationProblem? LocationCheckProblem { get; set; }

        /// <summary>
        /// Same split by field type as in StopWorkExecutionRegistration.
        /// </summary>
        public IEnumerable<FeedbackItemRegistration> SimpleFeedbackItems => FeedbackItems.Where(fbi =>
                fbi.FieldType != FeedbackItemFieldType.Photos && fbi.FieldType != FeedbackItemFieldType.Signature
            );
        public IEnumerable<FeedbackItemRegistration> ComplexFeedbackItems => FeedbackItems.Where(fbi =>
            fbi.FieldType == FeedbackItemFieldType.Photos || fbi.FieldType == FeedbackItemFieldType.Signature
        );
    }
    public class ConfirmPlanningSynchronizedRegistration
    {
        public bool IsSynced { get; set; } = true;
    }
    /// <summary>
    /// One pause or resume action with its time and place, and with the Action value telling which
    /// one it is.
    /// </summary>
    public class PauseResumeWorkExecutionRegistration
    {
        public DateTime Time { get; set; }
        public Infrastructure.Shared.Helpers.Coordinates Location { get; set; }
        public Infrastructure.Shared.Enums.TimeActionEnum Action { get; set; }
        public bool IsSynced { get; set; }
    }
    /// <summary>
    /// A resource's work on one planning. MapToResourceExecutionRegistration fills only the
    /// identity fields, so the times, the pause total, IsAdded and IsSynced start unset or false.
    /// </summary>
    public class ResourceExecutionRegistration
    {
        public string ResourceGuid { get; set; }
        public string PlanningGuid { get; set; }
        public string Name { get; set; }
        public Infrastructure.Shared.Enums.ResourceTypeEnum Type { get; set; }
        public DateTime? WorkStartTime { get; set; }
        public DateTime? WorkEndTime { get; set; }
        public TimeSpan? WorkPauseTotalTime { get; set; }
        public bool IsAdded { get; set; }
        public bool IsSynced { get; set; }
        public bool ForMainResource { get; set; }
    }
    public class InvoiceLineRegistration
    {
        public string ReferenceGuid { get; set; }
        public decimal Amount { get; set; }
        public string Description { get; set; }
        public decimal PriceExclVAT { get; set; }
        public string VATPercentageGuid { get; set; }
        public decimal VATPercentage { get; set; }
        public string Unit { get; set; }
        public string ProductGuid { get; set; }
        public int ProductType { get; set; }
        public bool IsSynced { get; set; }
    }
    public class FeedbackItemRegistration
    {
        public int Index { get; set; }
        public string FeedbackItemGuid { get; set; }
        public FeedbackItemFieldType FieldType { get; set; }
        public string Value { get; set; }
        public bool IsSynced { get; set; }
        public string UniqueIdentifier { get; set; }
    }
    public static class FeedbackItemRegistrationExtenstions
    {
        /// <summary>
        /// Passes through every non-photo item unchanged. A photo item is replaced with one item
        /// per semicolon-separated value, which copies its other fields and numbers the unique
        /// identifier. For example, a photo item with identifier u and value "p1;p2" yields u_0
        /// holding p1 and u_1 holding p2. An empty value still yields one item with an empty value.
        /// Nothing runs until the result is enumerated.
        /// </summary>
        public static IEnumerable<FeedbackItemRegistration> FlattenPhotos(this IEnumerable<FeedbackItemRegistration> feedbackItemRegistrations)
        {
            foreach (var fbi in feedbackItemRegistrations)
            {
                if (fbi.FieldType != FeedbackItemFieldType.Photos)
                {
                    yield return fbi;
                    continue;
                }
                // The counter restarts for each photo item, so suffixes are unique only within one
                // source item.
                var i = 0;
                var splittedValues = fbi.Value.Split(';');
                foreach (var splittedValue in splittedValues)
                {
                    yield return new FeedbackItemRegistration()
                    {
                        Index = fbi.Index,
                        FeedbackItemGuid = fbi.FeedbackItemGuid,
                        FieldType = fbi.FieldType,
                        IsSynced = fbi.IsSynced,
                        UniqueIdentifier = $"{fbi.UniqueIdentifier}_{i++}",
                        Value = splittedValue
                    };
                }
            }
        }
    }
    public static class ExecutionRegistrationExtensions
    {
        /// <summary>
        /// For each planning in turn, yields rows for its assigned employees, then its materials,
        /// then its vehicles, and tags each row with the planning's ReferenceGuid. A planning with
        /// three employees and one vehicle gives four rows.
        /// </summary>
        public static IEnumerable<ResourceExecutionRegistration> MapToResourceExecutionRegistration(this IEnumerable<Planning> plannings)
        {
            foreach (var planning in plannings)
            {
                foreach (var empl in planning.AssignedEmployees)
                {
                    yield return new ResourceExecutionRegistration()
                    {
                        Name = empl.Name,
                        ResourceGuid = empl.ResourceGuid,
                        PlanningGuid = planning.ReferenceGuid,
                        Type = empl.Type,
                        ForMainResource = empl.IsMainResource
                    };
                }
                foreach (var mat in planning.AssignedMaterials)
                {
                    yield return new ResourceExecutionRegistration()
                    {
                        Name = mat.Name,
                        ResourceGuid = mat.ResourceGuid,
                        PlanningGuid = planning.ReferenceGuid,
                        Type = mat.Type,
                        ForMainResource = mat.IsMainResource
                    };
                }
                foreach (var veh in planning.AssignedVehicles)
                {
                    yield return new ResourceExecutionRegistration()
                    {
                        Name = veh.Name,
                        ResourceGuid = veh.ResourceGuid,
                        PlanningGuid = planning.ReferenceGuid,
                        Type = veh.Type,
                        ForMainResource = veh.IsMainResource
                    };
                }
            }
        }
    }
}
