/*
 * Describes one expense line as exchanged in JSON through Json.NET, with each property bound to
 * the key named in its JsonProperty attribute. Amounts, rates, counts and conversion rates are
 * kept as strings exactly as sent, while record numbers and kilometre figures are Int32. The same
 * object holds general expense data, cost assignment with its _besch texts, and mileage and
 * passenger fields. Any key absent from the JSON leaves its property null or zero.
 */
using System;
using Newtonsoft.Json;

namespace StaffApp.Models.Refund
{
    public class ExpenseModel
    {
        [JsonProperty("datum")]
        public String Date { get; set; }
        [JsonProperty("zeitvon")]
        public String Time { get; set; }
        [JsonProperty("kategorie")]
        public String Category { get; set; }
        [JsonProperty("kategorie_besch")]
        public String CategoryDescription { get; set; }
        /// <summary>
        /// Like every Int32 field here, this reads a missing key as 0. A JSON null, however, makes
        /// Json.NET throw, because the type is not nullable.
        /// </summary>
        [JsonProperty("belnrs")]
        public Int32 BillNumber { get; set; }
        [JsonProperty("land")]
        public String Country { get; set; }
        [JsonProperty("nr")]
        public Int32 Number { get; set; }
        [JsonProperty("spesa")]
        public String Type { get; set; }
        [JsonProperty("spesa_besch")]
        public String TypeDescription { get; set; }
        [JsonProperty("besch")]
        public String Description { get; set; }
        /// <summary>
        /// Count, Rate, Amount, Summary and PretaxAmount are strings. Any arithmetic on them needs
        /// parsing by the caller, in whatever number format the JSON carries.
        /// </summary>
        [JsonProperty("anzahl")]
        public String Count { get; set; }
        [JsonProperty("satz")]
        public String Rate { get; set; }
        [JsonProperty("waehrung")]
        public String Currency { get; set; }
        [JsonProperty("zahlart")]
        public String PaymentType { get; set; }
        [JsonProperty("kursumr")]
        public String ConversionRate { get; set; }
        [JsonProperty("betrag")]
        public String Amount { get; set; }
        [JsonProperty("gesamt")]
        public String Summary { get; set; }
        /// <summary>
        /// Value1 to Value5 and Count1 and Count2 are generic slots keyed wert1 to wert5 and
        /// anzahl1 and anzahl2. Nothing in this class gives them a fixed meaning.
        /// </summary>
        [JsonProperty("wert1")]
        public String Value1 { get; set; }
        [JsonProperty("wert2")]
        public String Value2 { get; set; }
        [JsonProperty("wert3")]
        public String Value3 { get; set; }
        [JsonProperty("wert4")]
        public String Value4 { get; set; }
        [JsonProperty("wert5")]
        public String Value5 { get; set; }
        [JsonProperty("anzahl1")]
        public String Count1 { get; set; }
        [JsonProperty("anzahl2")]
        public String Count2 { get; set; }
        [JsonProperty("betrvst")]
        public String PretaxAmount { get; set; }
        [JsonProperty("bemerk")]
        public String Note { get; set; }
        /// <summary>
        /// DocumentNr is Int32 here, as it is in ExpenseDocumentRequestModel, so a number read from
        /// this record can be set there without conversion.
        /// </summary>
        [JsonProperty("doknr")]
        public Int32 DocumentNr { get; set; }
        [JsonProperty("dokpfad")]
        public String DocumentPath { get; set; }
        [JsonProperty("zahlart_besch")]
        public String PaymentTypeDescription { get; set; }
        [JsonProperty("waehrung_besch")]
        public String CurrencyDescription { get; set; }
        [JsonProperty("fehler")]
        public Boolean Error { get; set; }
        [JsonProperty("fehlertxt")]
        public String ErrorMessage { get; set; }
        [JsonProperty("kst")]
        public String CostCenter { get; set; }
        [JsonProperty("ktr")]
        public String CostBearer { get; set; }
        [JsonProperty("projekt")]
        public String Project { get; set; }
        [JsonProperty("land_besch")]
        public String CountryDescription { get; set; }
        [JsonProperty("projekt_besch")]
        public String ProjectDescription { get; set; }
        [JsonProperty("kst_besch")]
        public String CostCenterDescription { get; set; }
        [JsonProperty("ktr_besch")]
        public String CostBearerDescription { get; set; }
        [JsonProperty("kennz")]
        public String RegistrationNumber { get; set; }
        /// <summary>
        /// The kilometre group is all Int32: Km, KmOld, KmNew, KmWork, KmPrivate, KmPaid and
        /// KmForPassenger. No relation between them, such as KmNew minus KmOld, is checked or
        /// computed here.
        /// </summary>
        [JsonProperty("km")]
        public Int32 Km { get; set; }
        [JsonProperty("kmalt")]
        public Int32 KmOld { get; set; }
        [JsonProperty("kmneu")]
        public Int32 KmNew { get; set; }
        [JsonProperty("kmdort")]
        public Int32 KmWork { get; set; }
        [JsonProperty("kmprivat")]
        public Int32 KmPrivate { get; set; }
        [JsonProperty("kmbez")]
        public Int32 KmPaid { get; set; }
        [JsonProperty("abfahrtd")]
        public String LeaveDate { get; set; }
        [JsonProperty("abfahrtz")]
        public String LeaveTime { get; set; }
        [JsonProperty("ankunftz")]
        public String ArriveTime { get; set; }
        [JsonProperty("txt")]
        public String Text { get; set; }
        [JsonProperty("mf_ztext")]
        public String AdditionalText { get; set; }
        [JsonProperty("ztext")]
        public String Reason { get; set; }
        /// <summary>
        /// PassengerCount and PassengerName are read independently, and nothing here keeps the
        /// count in step with the name text.
        /// </summary>
        [JsonProperty("mf")]
        public Int32 PassengerCount { get; set; }
        [JsonProperty("mfname")]
        public String PassengerName { get; set; }
        [JsonProperty("kmmf")]
        public Int32 KmForPassenger { get; set; }
    }
}
