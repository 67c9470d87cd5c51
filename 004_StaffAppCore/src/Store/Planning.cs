/*
 * Carries one planned task as a flat record: its date and times, customer and location address,
 * instructions, assigned employees, vehicles and materials, documents, contacts and invoice lines.
 * LocationAddress is the only computed member; every other member is a plain property that other
 * code fills and reads.
 */
using System;
using System.Collections.Generic;
using Infrastructure.Shared.Enums;

namespace StaffApp.Core.Store
{
    public class Planning
    {
        public int Id { get; set; }
        public string ReferenceGuid { get; set; }
        public int SequenceNumber { get; set; }
        public string Accountancyname { get; set; }
        public bool HasCheckInAndOut { get; set; }

        public string ContractGuid { get; set; }
        public string ContractCategoryGuid { get; set; }

        public DateTime Date { get; set; }

        /// <summary>
        /// Start, end and duration are each nullable, so a planning may carry none of them. Nothing
        /// in this class derives one of them from the others.
        /// </summary>
        public TimeSpan? StartTime { get; set; }
        public TimeSpan? EndTime { get; set; }
        public TimeSpan? Duration { get; set; }
        public string TaskDescription { get; set; }

        public CustomerTypeEnum CustomerType { get; set; }
		public string CustomerName { get; set; }
        public string CustomerStreet { get; set; }
        public string CustomerStreetNumber { get; set; }
        public string CustomerPostalCode { get; set; }
        public string CustomerCity { get; set; }
        public string DefaultCustomerVATPercentageGuid { get; set; }

        public string PhoneNumber { get; set; }

        public string LocationName { get; set; }
        public string LocationStreet { get; set; }
        public string LocationPostalCode { get; set; }
        public string LocationCity { get; set; }


        /// <summary>
        /// Joins street, number, postal code and city with single spaces. A null part becomes empty
        /// text, so with no street number the result is "Main  1000 City", with two spaces after
        /// the street.
        /// </summary>
        public string LocationAddress => LocationStreet + " " + LocationStreetNumber + " " + LocationPostalCode + " " + LocationCity;

        public string LocationLatitude { get; set; }
        public string LocationLongitude { get; set; }

        public string WorkInstructions { get; set; }
        public string LocationStreetNumber { get; set; }
        public List<InvoiceLine> InvoiceLines { get; set; }

        public decimal DefaultCustomerVATPercentage { get; set; }

        public string DefaultCustomerVATPercentageDescription { get; set; }

        public string Remarks { get; set; }

        public string SafetyInstructions { get; set; }

        public string NextVisitDescription { get; set; }

        public DateTime? NextVisitDate { get; set; }

        public string CustomerLanguage { get; set; }

        /// <summary>
        /// Nullable full date-times, unlike the TimeSpan-typed StartTime and EndTime above.
        /// </summary>
        public DateTime? WorkStartTime { get; set; }
        public DateTime? WorkEndTime { get; set; }

        public PlanningExecutionStateEnum ExecutionState { get; set; }

        public bool CanSendNotification { get; set; }

        public ContractTaskKindEnum Kind { get; set; }

        public LocationCheckMethod LocationCheckMethod { get; set; }

        public string SiteTagUuid { get; set; }

        public List<AssignedResource> AssignedEmployees { get; set; }
        public List<AssignedResource> AssignedVehicles { get; set; }
        public List<AssignedResource> AssignedMaterials { get; set; }
        public List<Attachment> ImportantDocuments { get; set; }
        public List<LocationContact> LocationContacts { get; set; }
        /// <summary>
        /// An array, unlike the List members. It stays null unless it is set.
        /// </summary>
        public string[] ReferenceGuidsInGroup { get; set; }

        public bool AskAnswerFeedBackQuestions { get; set; }

        /// <summary>
        /// Frequency text kept in three language-specific properties, selected by suffix rather
        /// than through the Localization table.
        /// </summary>
        public string FrequencyNL { get; set; }
        public string FrequencyFR { get; set; }
        public string FrequencyEN { get; set; }
    }
}
