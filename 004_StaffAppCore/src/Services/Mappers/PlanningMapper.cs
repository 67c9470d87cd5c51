/*
 * Turns contract plannings into store Planning objects. Each planning's flat fields are copied and
 * its time strings parsed into TimeSpan values. Its nested collections are built by other mappers:
 * invoice lines through InvoiceLineMapper, contacts through the LocationContact overload, and the
 * one attachment list split between planning-level documents and per-resource attachments.
 * Assigned resources are divided by type into employees, vehicles and materials, and each receives
 * the attachments whose ResourceGuid and ResourceType match it. Every nested sequence is
 * materialized with ToList, so each store planning holds finished lists.
 */
namespace StaffApp.Core.Services.Mappers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Infrastructure.Shared.Enums;
    using Store;

    public static class PlanningMapper
    {
        public static IEnumerable<Store.Planning> MapToStore(this IEnumerable<Contract.Planning> planningContracts)
        {
            if (planningContracts == null)
            {
                // This is deferred: the null check runs on first enumeration and then yields no
                // plannings.
                yield break;
            }

            foreach (var planningContract in planningContracts)
            {
                // StartTime and EndTime use TimeSpan.TryParse, so "08:30" becomes 8 h 30 min,
                // while null, empty or unparsable text becomes null rather than throwing. A null
                // ReferenceGuidsInGroup or LocationContacts becomes an empty collection, and the
                // helper mappers return empty sequences for missing data, so no list property set
                // here is left null. DefaultCustomerVATPercentage is explicitly converted to
                // decimal.
                yield return new Store.Planning
                {
                    Id = planningContract.Id,
                    ReferenceGuid = planningContract.ReferenceGuid,
                    SequenceNumber = planningContract.SequenceNumber,
                    CustomerType = planningContract.CustomerType,
                    Accountancyname = planningContract.Accountancyname,
                    HasCheckInAndOut = planningContract.HasCheckInAndOut,
                    ContractGuid = planningContract.ContractGuid,
                    ContractCategoryGuid = planningContract.ContractCategoryGuid,
                    Date = planningContract.Date,
                    StartTime = TimeSpan.TryParse(planningContract.StartTime, out var startTimeDate)
                                         ? startTimeDate
                                         : null as TimeSpan?,
                    EndTime = TimeSpan.TryParse(planningContract.EndTime, out var endTimeDate) ? endTimeDate : null as TimeSpan?,
                    Duration = planningContract.Duration,
                    TaskDescription = planningContract.TaskDescription,
                    CustomerName = planningContract.CustomerName,
                    CustomerStreet = planningContract.CustomerStreet,
                    CustomerStreetNumber = planningContract.CustomerStreetNumber,
                    CustomerCity = planningContract.CustomerCity,
                    CustomerPostalCode = planningContract.CustomerPostalCode,
                    ReferenceGuidsInGroup = planningContract.ReferenceGuidsInGroup ?? new string[] { },
                    DefaultCustomerVATPercentageGuid = planningContract.DefaultCustomerVATPercentageGuid,
                    PhoneNumber = planningContract.PhoneNumber,
                    LocationName = planningContract.LocationName,
                    LocationStreet = planningContract.LocationStreet,
                    LocationPostalCode = planningContract.LocationPostalCode,
                    LocationCity = planningContract.LocationCity,
                    LocationLatitude = planningContract.LocationLatitude,
                    LocationLongitude = planningContract.LocationLongitude,
                    WorkInstructions = planningContract.WorkInstructions,
                    LocationStreetNumber = planningContract.LocationStreetNumber,
                    DefaultCustomerVATPercentage = (decimal)planningContract.DefaultCustomerVATPercentage,
                    DefaultCustomerVATPercentageDescription = planningContract.DefaultCustomerVATPercentageDescription,
                    Remarks = planningContract.Remarks,
                    ExecutionState = planningContract.ExecutionState,
                    SafetyInstructions = planningContract.SafetyInstructions,
                    NextVisitDescription = planningContract.NextVisitDescription,
                    NextVisitDate = planningContract.NextVisitDate,
                    CustomerLanguage = planningContract.CustomerLanguage,
                    WorkStartTime = planningContract.WorkStartTime,
                    WorkEndTime = planningContract.WorkEndTime,
                    CanSendNotification = planningContract.CanSendNotification,
                    Kind = planningContract.Kind,
                    LocationCheckMethod = planningContract.LocationCheckMethod,
                    SiteTagUuid = planningContract.SiteTagUuid,
                    AskAnswerFeedBackQuestions = planningContract.AskAnswerFeedBackQuestions,
                    InvoiceLines = InvoiceLineMapper.MapToStore(planningContract.InvoiceLines).ToList(),
                    ImportantDocuments = GetImportantDocuments(planningContract).ToList(),
                    AssignedEmployees = GetEmployees(planningContract).ToList(),
                    AssignedVehicles = GetVehicles(planningContract).ToList(),
                    AssignedMaterials = GetMaterials(planningContract).ToList(),
                    LocationContacts = planningContract.LocationContacts
                        ?.Select(l => l.MapToStore())
                        ?.ToList() ?? new List<LocationContact>(),
                    FrequencyNL = planningContract.FrequencyNL,
                    FrequencyFR = planningContract.FrequencyFR,
                    FrequencyEN = planningContract.FrequencyEN
                };
            }
        }

        /// <summary>
        /// This overload expects a non-null contact: its five fields are read directly, so a null
        /// element in LocationContacts throws NullReferenceException.
        /// </summary>
        public static LocationContact MapToStore(this Contract.LocationContact locationContact)
        {
            return new LocationContact
            {
                Email = locationContact.Email,
                JobTitle = locationContact.JobTitle,
                MobilePhone = locationContact.MobilePhone,
                Name = locationContact.Name,
                Phone = locationContact.Phone
            };
        }

        /// <summary>
        /// Returns only attachments whose ResourceType is Planning, mapped lazily; attachments
        /// typed for a resource reach that resource through the Get methods below. This is not an
        /// iterator, so the null checks run at call time, and a null planning or attachment list
        /// gives an empty sequence.
        /// </summary>
        public static IEnumerable<Attachment> GetImportantDocuments(this Contract.Planning planningContract)
        {
                if (planningContract?.Attachments == null)
                {
                    return Enumerable.Empty<Attachment>();
                }

                // An empty list short-circuits to Enumerable.Empty; the filter would also yield
                // nothing.
                if (!planningContract.Attachments.Any())
                {
                    return Enumerable.Empty<Attachment>();
                }

                return planningContract.Attachments.Where(x => x.ResourceType == ResourceTypeEnum.Planning).MapToStore();
        }

        /// <summary>
        /// Yields the Employee-typed assigned resources in source order, each mapped fresh by
        /// AssignedResourceMapper and then given its own attachments. Nothing runs until the result
        /// is enumerated. For example, an employee with ResourceGuid X, in a planning holding two
        /// Employee attachments for X and one Vehicle attachment for X, ends with two attachments
        /// and HasAttachments true.
        /// </summary>
        public static IEnumerable<AssignedResource> GetEmployees(this Contract.Planning planningContract)
        {
            // A null planning or resource list ends the sequence empty.
            if (planningContract?.AssignedResources == null)
            {
                yield break;
            }

            if (!planningContract.AssignedResources.Any())
            {
                yield break;
            }

            // When there are no attachments, the resources are yielded as mapped, leaving
            // Attachments and HasAttachments at their store defaults.
            if (planningContract.Attachments == null || !planningContract.Attachments.Any())
            {
                foreach (var employee in planningContract.AssignedResources
                    .Where(x => x.Type == ResourceTypeEnum.Employee)
                    .MapToStore())
                {
                    yield return employee;
                }
            }
            else
            {
                foreach (var employee in planningContract.AssignedResources
                    .Where(x => x.Type == ResourceTypeEnum.Employee)
                    .MapToStore())
                {
                    // Setting properties before the yield works because MapToStore creates a new
                    // object for each item. The whole attachment list is scanned again for every
                    // resource, matching both guid and type, so a vehicle that shares a guid with
                    // an employee does not receive the employee's files.
                    employee.Attachments = planningContract.Attachments.Where(
                            a => a.ResourceGuid == employee.ResourceGuid && a.ResourceType == employee.Type)
                        .MapToStore().ToList();

                    // This stays consistent with the list just assigned: zero matches gives an
                    // empty list and false.
                    employee.HasAttachments = employee.Attachments.Count > 0;
                    yield return employee;
                }
            }
        }

        /// <summary>
        /// Same shape as GetEmployees but keeps Vehicle-typed resources. Attachments are matched on
        /// ResourceGuid plus the Vehicle type, and a null planning, resource list or attachment
        /// list is handled the same way.
        /// </summary>
        public static IEnumerable<AssignedResource> GetVehicles(this Contract.Planning planningContract)
        {
            if (planningContract?.AssignedResources == null)
            {
                yield break;
            }

            if (!planningContract.AssignedResources.Any())
            {
                yield break;
            }

            if (planningContract.Attachments == null || !planningContract.Attachments.Any())
            {
                foreach (var employee in planningContract.AssignedResources
                    .Where(x => x.Type == ResourceTypeEnum.Vehicle)
                    .MapToStore())
                {
                    yield return employee;
                }
            }
            else
            {
                foreach (var vehicle in planningContract.AssignedResources
                    .Where(x => x.Type == ResourceTypeEnum.Vehicle)
                    .MapToStore())
                {
                    vehicle.Attachments = planningContract.Attachments.Where(
                            a => a.ResourceGuid == vehicle.ResourceGuid && a.ResourceType == vehicle.Type)
                        .MapToStore().ToList();

                    vehicle.HasAttachments = vehicle.Attachments.Count > 0;
                    yield return vehicle;
                }
            }
        }

        /// <summary>
        /// Material counterpart of GetEmployees: only Material-typed resources are yielded, each
        /// with the attachments that match its ResourceGuid and type, or left as mapped when the
        /// planning has no attachments.
        /// </summary>
        public static IEnumerable<AssignedResource> GetMaterials(this Contract.Planning planningContract)
        {
            if (planningContract?.AssignedResources == null)
            {
                yield break;
            }

            if (!planningContract.AssignedResources.Any())
            {
                yield break;
            }

            if (planningContract.Attachments == null || !planningContract.Attachments.Any())
            {
                foreach (var employee in planningContract.AssignedResources
                    .Where(x => x.Type == ResourceTypeEnum.Material)
                    .MapToStore())
                {
                    yield return employee;
                }
            }
            else
            {
                foreach (var material in planningContract.AssignedResources
                    .Where(x => x.Type == ResourceTypeEnum.Material)
                    .MapToStore())
                {
                    material.Attachments = planningContract.Attachments.Where(
                            a => a.ResourceGuid == material.ResourceGuid && a.ResourceType == material.Type)
                        .MapToStore().ToList();

                    material.HasAttachments = material.Attachments.Count > 0;
                    yield return material;
                }
            }
        }
    }
}
