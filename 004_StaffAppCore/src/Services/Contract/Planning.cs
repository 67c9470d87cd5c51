using Infrastructure.Shared.Enums;
using System;
using System.Collections.Generic;

namespace StaffApp.Core.Services.Contract
{
    /// <summary>
    /// Represents a planning with all contract information.
    /// </summary>
    public class Planning
    {
        /// <summary>
        /// Collections start out empty so callers can add to them without a null check; a payload
        /// that omits them keeps the empty list.
        /// </summary>
        public Planning() { AssignedResources = new List<AssignedResource>(); Attachments = new List<Attachment>(); InvoiceLines = new List<InvoiceLine>(); }

        public virtual int Id { get; set; }

        public virtual string ReferenceGuid { get; set; }

        public string Accountancyname { get; set; }

        /// <summary>
        /// Tells whether this planning uses check-in and check-out.
        /// </summary>
        public bool HasCheckInAndOut { get; set; }

        public string ContractGuid { get; set; }

        public string ContractCategoryGuid { get; set; }

        /// <summary>
        /// Uur wanneer de taak moet gepland worden
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// Uur wanneer de taak moet starten
        /// </summary>
        public string StartTime { get; set; }

        /// <summary>
        /// Uur wanneer de taak moet stoppen
        /// </summary>
        public string EndTime { get; set; }

        /// <summary>
        /// Resterende duur berekend ?
        /// </summary>
        public TimeSpan? Duration { get; set; }

        /// <summary>
        /// Guids of the plannings grouped with this one; registrations carry several guids in
        /// PlanningGuids.
        /// </summary>
        public string[] ReferenceGuidsInGroup { get; set; }

        /// <summary>
        /// Beschrijving van de taak
        /// </summary>
        public string TaskDescription { get; set; }

        /// <summary>
        /// Type van klant
        /// </summary>
        public CustomerTypeEnum CustomerType { get; set; }

        /// <summary>
        /// Naam van de klant
        /// </summary>
        public string CustomerName { get; set; }

        /// <summary>
        /// Straat van de klant
        /// </summary>
        public string CustomerStreet { get; set; }

        /// <summary>
        /// Straatnummer van de klant
        /// </summary>
        public string CustomerStreetNumber { get; set; }

        /// <summary>
        /// Postcode van de klant
        /// </summary>
        public string CustomerPostalCode { get; set; }

        /// <summary>
        /// Stad van de klant
        /// </summary>
        public string CustomerCity { get; set; }

        /// <summary>
        /// Default vat percentage for the customer, for use with new invoice lines only.
        /// </summary>
        public string DefaultCustomerVATPercentageGuid { get; set; }

        /// <summary>
        /// Telefoonnummer van de klant
        /// </summary>
        public string PhoneNumber { get; set; }

        /// <summary>
        /// Naam van de locatie
        /// </summary>
        public string LocationName { get; set; }

        /// <summary>
        /// Straat van de locatie
        /// </summary>
        public string LocationStreet { get; set; }

        /// <summary>
        /// Postcode van de locatie
        /// </summary>
        public string LocationPostalCode { get; set; }

        /// <summary>
        /// Stad van de locatie
        /// </summary>
        public string LocationCity { get; set; }

        /// <summary>
        /// Locatie zijn breedte graad
        /// </summary>
        public string LocationLatitude { get; set; }

        /// <summary>
        /// Locatie zijn lengte graad
        /// </summary>
        public string LocationLongitude { get; set; }

        /// <summary>
        /// Lijst van contactpersonen
        /// </summary>
        public List<LocationContact> LocationContacts { get; set; }

        /// <summary>
        /// Extra uitleg van de werk uit te voeren bij de klant.
        /// </summary>
        public string WorkInstructions { get; set; }

        /// <summary>
        /// Locatie straatnummer
        /// </summary>
        public string LocationStreetNumber { get; set; }

        /// <summary>
        /// Methode van voorafbetaling
        /// </summary>
        public Infrastructure.Shared.Enums.PaymentMethod PrepaymentMethod { get; set; }

        /// <summary>
        /// Bedrag voorafbetaald in centen
        /// </summary>
        public double AmountPrepaid { get; set; }

        /// <summary>
        /// Default vat percentage for the customer, for use with new invoice lines only.
        /// </summary>
        public double DefaultCustomerVATPercentage { get; set; }

        /// <summary>
        /// Default vat percentage for the customer, for use with new invoice lines only.
        /// </summary>
        public string DefaultCustomerVATPercentageDescription { get; set; }

        /// <summary>
        /// Allemaal extra opmerkingen voor de medewerker.
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// Hoe ver staat de huidige taak
        /// </summary>
        public PlanningExecutionStateEnum ExecutionState { get; set; }

        /// <summary>
        /// Safety instructies van deze planning
        /// </summary>
        public string SafetyInstructions { get; set; }

        /// <summary>
        /// Omschrijving over volgende bezoek van de klant
        /// </summary>
        public string NextVisitDescription { get; set; }

        /// <summary>
        /// Datum van volgende bezoek van de klant
        /// </summary>
        public DateTime? NextVisitDate { get; set; }

        /// <summary>
        /// Used together with the FrequencyNL/FR/EN variants to pick which text to show.
        /// </summary>
        public string CustomerLanguage { get; set; }

        /// <summary>
        /// De Start tijd van deze planning op het toestel zelf (GPS)
        /// </summary>
        public DateTime? WorkStartTime { get; set; }

        /// <summary>
        /// De eind tijd van deze planning op het toestel zelf (GPS)
        /// </summary>
        public DateTime? WorkEndTime { get; set; }

        /// <summary>
        /// Is sms notificaties verzenden mogelijk voor dit klant
        /// </summary>
        public bool CanSendNotification { get; set; }

        /// <summary>
        /// Type van planning (contract, internal, ...)
        /// </summary>
        public ContractTaskKindEnum Kind { get; set; }

        /// <summary>
        /// Locatie check
        /// </summary>
        public LocationCheckMethod LocationCheckMethod { get; set; }

        /// <summary>
        /// Identifier of the site tag used by LocationCheckMethod.
        /// </summary>
        public string SiteTagUuid { get; set; }

        public DateTime? ModifiedOn { get; set; }

        /// <summary>
        /// Order of the plannings on the worker's list.
        /// </summary>
        public int SequenceNumber { get; set; }

        public bool AskAnswerFeedBackQuestions { get; set; }

        public string FrequencyNL { get; set; }

        public string FrequencyFR { get; set; }

        public string FrequencyEN { get; set; }

        public List<AssignedResource> AssignedResources { get; set; }

        public List<Attachment> Attachments { get; set; }

        public List<InvoiceLine> InvoiceLines { get; set; }
    }
}
