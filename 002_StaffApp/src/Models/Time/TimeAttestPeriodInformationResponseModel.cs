/*
 * Describes a user's time attest period as one flat JSON response. It carries the user, the role
 * and the numeric Fnr and Pnr, the start and end of several periods, approval settings, boolean
 * switches, future-booking limits, and the text and state of two buttons. All dates stay strings,
 * so parsing them is left to callers.
 */
using System;
using Newtonsoft.Json;
using Com.Sage.AllaRix.Reusable.Converter;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;

namespace StaffApp.Models.Time
{
    public class TimeAttestPeriodInformationResponseModel : ErrorResponseModel
    {
        [JsonProperty("ben")]
        public string User { get; set; }

        [JsonProperty("rolle")]
        public string Role { get; set; }

        [JsonProperty("fnr")]
        public int Fnr { get; set; }

        [JsonProperty("pnr")]
        public int Pnr { get; set; }

        [JsonProperty("abrkreis")]
        public string BillingUnit { get; set; }

        /// <summary>
        /// Each period comes as a start/end pair of strings: lepvon/lepbis, freigpvon/freigpbis,
        /// bearbpvon/bearbpbis, buchpvon/buchpbis and periodevon/periodebis. Add new periods as a
        /// pair in the same way.
        /// </summary>
        [JsonProperty("lepvon")]
        public string ActivityRecordingPeriodStart { get; set; }

        [JsonProperty("lepbis")]
        public string ActivityRecordingPeriodEnd { get; set; }

        [JsonProperty("freigpvon")]
        public string ApprovingPeriodeStart { get; set; }

        [JsonProperty("freigpbis")]
        public string ApprovingPeriodeEnd { get; set; }

        [JsonProperty("bearbpvon")]
        public string ChangePeriodeStart { get; set; }

        [JsonProperty("bearbpbis")]
        public string ChangePeriodeEnd { get; set; }

        [JsonProperty("buchpvon")]
        public string BookingPeriodeStart { get; set; }

        [JsonProperty("buchpbis")]
        public string BookingPeriodeEnd { get; set; }

        [JsonProperty("ldma")]
        public string Ldma { get; set; }

        /// <summary>
        /// The three PzdnApproval keys contain hyphens, which a C# identifier cannot hold, so they
        /// need explicit JsonProperty names.
        /// </summary>
        [JsonProperty("pzdn-freigabe")]
        public string PzdnApproval { get; set; }

        [JsonProperty("pzdn-freigabec")]
        public string PzdnApprovalCode { get; set; }

        [JsonProperty("pzdn-fstatus1")]
        public string PzdnApprovalStatus { get; set; }

        [JsonProperty("periodeart")]
        public string PeriodType { get; set; }

        [JsonProperty("periodevon")]
        public string PeriodStart { get; set; }

        [JsonProperty("periodebis")]
        public string PeriodEnd { get; set; }

        [JsonProperty("zurgenendtermin")]
        public string ApprovalEndDate { get; set; }

        [JsonProperty("endtermin")]
        public string EndDate { get; set; }

        /// <summary>
        /// The bools from "zka" through "termine" stay false when their keys are absent, because
        /// Json.NET leaves unset members at their default.
        /// </summary>
        [JsonProperty("zka")]
        public bool TimeCorrectionRequest { get; set; }

        [JsonProperty("zkaOhneGen")]
        public bool TimeCorrectionRequestWithoutApproval { get; set; }

        [JsonProperty("ausreisser")]
        public bool Exception { get; set; }

        [JsonProperty("zng")]
        public bool Zng { get; set; }

        [JsonProperty("umbvznw")]
        public bool Rebooking { get; set; }

        [JsonProperty("pzdn_umbvznw")]
        public bool Transfer { get; set; }

        [JsonProperty("termine")]
        public bool Appointments { get; set; }

        [JsonProperty("bengrp")]
        public string UserGroup { get; set; }

        [JsonProperty("gengru")]
        public string ApprovalGroup { get; set; }

        /// <summary>
        /// FutureBooking and FutureBookingToDate are strings, while FutureBookingDays is an int
        /// that stays 0 when its key is missing.
        /// </summary>
        [JsonProperty("zukunftbuchen")]
        public string FutureBooking { get; set; }

        [JsonProperty("zukunftbuchentage")]
        public int FutureBookingDays { get; set; }

        [JsonProperty("zukunftbuchenbisdatum")]
        public string FutureBookingToDate { get; set; }

        /// <summary>
        /// Two buttons are described by the key groups "btngenumb_" and "btngenzeitnw_". Each group
        /// has a disabled bool, a description, a title and a button string, but these members are
        /// spread over the class. For example, ForwardButtonDisabled,
        /// ButtonDescriptionRebookingApproval, ButtonTitleRebookingApproval and ForwardShowButton
        /// all read "btngenumb_" keys.
        /// </summary>
        [JsonProperty("btngenumb_disabled")]
        public bool ForwardButtonDisabled { get; set; }

        [JsonProperty("btngenumb_besch")]
        public string ButtonDescriptionRebookingApproval { get; set; }

        [JsonProperty("btngenzeitnw_disabled")]
        public bool TimeAttestButtonDisabled { get; set; }

        [JsonProperty("btngenzeitnw_besch")]
        public string ButtonDescriptionTimeattestApproval { get; set; }

        /// <summary>
        /// Month and Year are ints, so a missing key leaves 0, which cannot be told apart from a
        /// sent 0.
        /// </summary>
        [JsonProperty("monat")]
        public int Month { get; set; }

        [JsonProperty("jahr")]
        public int Year { get; set; }

        [JsonProperty("btngenumb_title")]
        public string ButtonTitleRebookingApproval { get; set; }

        [JsonProperty("btngenumb_button")]
        public string ForwardShowButton { get; set; }

        [JsonProperty("btngenzeitnw_title")]
        public string ButtonTitleTimeattestApproval { get; set; }

        [JsonProperty("btngenzeitnw_button")]
        public string TimeAttestShowButton { get; set; }

    }
}
