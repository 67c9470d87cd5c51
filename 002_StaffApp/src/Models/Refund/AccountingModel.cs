/*
 * Holds one accounting record that Json.NET fills from, or writes to, a JSON object. Each key
 * comes from a JsonProperty attribute, so renaming a C# property leaves the wire format alone, but
 * editing an attribute string changes it. Most values stay strings, so dates, times and codes pass
 * through exactly as the JSON carries them, with no parsing here. Code fields such as rart or kst
 * are paired further down with a matching _besch key, so a code and its text arrive in the same
 * object.
 */
using System;
using Newtonsoft.Json;

namespace StaffApp.Models.Refund
{
    public class AccountingModel
    {
        [JsonProperty("belnr")]
        public String ReceiptNumber { get; set; }
        [JsonProperty("beldatum")]
        public String ReceiptDate { get; set; }
        [JsonProperty("rstatus")]
        public String TravelState { get; set; }
        [JsonProperty("rart")]
        public String TravelKind { get; set; }
        [JsonProperty("kalender")]
        public String Calendar { get; set; }
        [JsonProperty("kst")]
        public String CostCenter { get; set; }
        [JsonProperty("ktr")]
        public String CostBearer { get; set; }
        [JsonProperty("projekt")]
        public String Project { get; set; }
        [JsonProperty("rgru")]
        public String TravelGroup { get; set; }
        [JsonProperty("rgst")]
        public String FeeLevel { get; set; }
        [JsonProperty("zweck")]
        public String Purpose { get; set; }
        [JsonProperty("rzvondat")]
        public String FromDate { get; set; }
        [JsonProperty("rzvon")]
        public String FromTime { get; set; }
        [JsonProperty("rzbisdat")]
        public String ToDate { get; set; }
        [JsonProperty("rzbis")]
        public String ToTime { get; set; }
        [JsonProperty("typ")]
        public String Type { get; set; }
        /// <summary>
        /// This is a non-nullable Boolean. A missing key leaves it false, but a JSON null makes
        /// Json.NET fail the whole deserialization instead of defaulting it.
        /// </summary>
        [JsonProperty("freisond")]
        public Boolean SpecialApprovement { get; set; }
        /// <summary>
        /// The ten keys freifeld01 to freifeld10 map one to one onto AdditionalField1 to
        /// AdditionalField10. Note that the key carries a leading zero and the property name does
        /// not.
        /// </summary>
        [JsonProperty("freifeld01")]
        public String AdditionalField1 { get; set; }
        [JsonProperty("freifeld02")]
        public String AdditionalField2 { get; set; }
        [JsonProperty("freifeld03")]
        public String AdditionalField3 { get; set; }
        [JsonProperty("freifeld04")]
        public String AdditionalField4 { get; set; }
        [JsonProperty("freifeld05")]
        public String AdditionalField5 { get; set; }
        [JsonProperty("freifeld06")]
        public String AdditionalField6 { get; set; }
        [JsonProperty("freifeld07")]
        public String AdditionalField7 { get; set; }
        [JsonProperty("freifeld08")]
        public String AdditionalField8 { get; set; }
        [JsonProperty("freifeld09")]
        public String AdditionalField9 { get; set; }
        [JsonProperty("freifeld10")]
        public String AdditionalField10 { get; set; }
        [JsonProperty("auszahl")]
        public String Payout { get; set; }
        /// <summary>
        /// Error is a plain Boolean like SpecialApprovement, so it behaves the same way on a
        /// missing key or a null. ErrorMessage is read separately from fehlertxt.
        /// </summary>
        [JsonProperty("fehler")]
        public Boolean Error { get; set; }
        [JsonProperty("fehlertxt")]
        public String ErrorMessage { get; set; }
        [JsonProperty("land")]
        public String Country { get; set; }
        [JsonProperty("ziel")]
        public String Target { get; set; }
        /// <summary>
        /// From here on each property holds the _besch text that goes with a code field above. For
        /// example, TypeDescription sits beside Type and CostCenterDescription beside CostCenter.
        /// </summary>
        [JsonProperty("typ_besch")]
        public String TypeDescription { get; set; }
        [JsonProperty("kalender _besch")]
        public String CalendarDescription { get; set; }
        [JsonProperty("land_besch")]
        public String CountryDescription { get; set; }
        [JsonProperty("rgst_besch")]
        public String FeeLevelDescription { get; set; }
        [JsonProperty("kst_besch")]
        public String CostCenterDescription { get; set; }
        [JsonProperty("rart_besch")]
        public String RKindDescription { get; set; }
        [JsonProperty("rgru_besch")]
        public String TravelGroupDescription { get; set; }
        [JsonProperty("ktr_besch")]
        public String CostBearerDescription { get; set; }
        [JsonProperty("projekt_besch")]
        public String ProjectDescription { get; set; }
        [JsonProperty("rstatus_besch")]
        public String TravelStateDescription { get; set; }
    }
}
