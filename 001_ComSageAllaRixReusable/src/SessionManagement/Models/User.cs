/*
 * Models the user profile returned at login, mapped from JSON through Newtonsoft attributes, with
 * string-valued flags turned into booleans by StringToBoolConverter. Two derived views sit on top
 * of the raw data. ImageType and CompressionRate split ImageTypeAndCompressionCombined once and
 * cache both halves in shared private fields. ModuleRights builds a list of Rights from the
 * Has*Right flags on first read. EnableRight then updates that cached list and the matching flag
 * together, so the two stay consistent only when rights are granted through it rather than by
 * setting the flags directly.
 */
using Com.Sage.AllaRix.Reusable.Converter;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Com.Sage.AllaRix.Reusable.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Com.Sage.AllaRix.Reusable.SessionManagement.Models
{
    public class User : ErrorResponseModel
    {
        /// <summary>
        /// The first thirteen members each correspond to one Has*Right flag. They are the only ones
        /// ModuleRights derives and the only ones EnableRight maps back to a flag.
        /// </summary>
        public enum Rights
        {
            travel,
            time,
            illness,
            absence,
            pay,
            create_travel,
            create_expense,
            create_application,
            show_travel,
            show_expense,
            show_application,
            my_times,
            activity_recording,
            // Rights the staff app checks that no login flag grants; they are held only when enabled.
            BOARD,
            RefundHistory,
            SabreExpense,
            SabreTravel,
            VoluntaryEmployee,
            MarginalEmployee,
            ConflictOfInterest
        }
        /// <summary>
        /// -1 marks the rate as not yet derived. The CompressionRate getter recomputes whenever the
        /// field is negative, so a failed parse that stores -1 is repeated on each read.
        /// </summary>
        private int compressionRate = -1;

        [JsonProperty("user")]
        public string NORTAFENUser { get; set; }

        [JsonProperty("userDesc")]
        public string UserDecription { get; set; }

        [JsonProperty("userFullname")]
        public string UserName { get; set; }

        [JsonProperty("expiration")]
        public int Expiration { get; set; }

        [JsonProperty("email")]
        public string UserEMail { get; set; }

        [JsonProperty("role")]
        public string Role { get; set; }

        [JsonProperty("tenant")]
        public string Tenant { get; set; }

        [JsonProperty("sessionid")]
        public string UserSession { get; set; }

        [JsonProperty("language")]
        public string UserLanguage { get; set; }

        [JsonProperty("syslanguage")]
        public string SysLanguage { get; set; }

        [JsonProperty("beruf")]
        public string Job { get; set; }

        [JsonProperty("beruf_besch")]
        public string JobDescription { get; set; }

        [JsonProperty("efirma")]
        public string JoinDate { get; set; }

        [JsonProperty("ekonzern")]
        public string JoinDateCompany { get; set; }

        [JsonProperty("kalender_code")]
        public string CalenderCode { get; set; }

        [JsonProperty("pnr")]
        public string PersonalNumber { get; set; }

        [JsonProperty("fnr")]
        public string FirmNumber { get; set; }

        [JsonProperty("costcenter")]
        public string CostCenter { get; set; }

        [JsonProperty("costcenter_code")]
        public string CostCenterCode { get; set; }

        [JsonProperty("costunit")]
        public string CostUnit { get; set; }

        [JsonProperty("costunit_code")]
        public string CostUnitCode { get; set; }

        [JsonProperty("profile")]
        public string Profile { get; set; }

        /// <summary>
        /// Flags like this one arrive as strings and are turned into booleans by
        /// StringToBoolConverter; when the key is absent the property keeps its default of false.
        /// </summary>
        [JsonProperty("reisezeit_ber")]
        [JsonConverter(typeof(StringToBoolConverter))]
        public bool HasTravelTime { get; set; }

        [JsonProperty("lenkzeit_ber")]
        [JsonConverter(typeof(StringToBoolConverter))]
        public bool HasDrivingTime { get; set; }

        [JsonProperty("SaldoZeit")]
        [JsonConverter(typeof(StringToBoolConverter))]
        public bool ShowBalanceTime { get; set; }

        [JsonProperty("SaldoAbw")]
        [JsonConverter(typeof(StringToBoolConverter))]
        public bool ShowBalanceAbsence { get; set; }

        [JsonProperty("ZeitnachweisArchiv")]
        [JsonConverter(typeof(StringToBoolConverter))]
        public bool ShowTimeAttestArchive { get; set; }

        [JsonProperty("bengrp")]
        public string UserGroup { get; set; }

        [JsonProperty("showSubstitution")]
        [JsonConverter(typeof(StringToBoolConverter))]
        public bool IsSubstituionShownAtAbsenceRequest { get; set; }

        [JsonProperty("SubstitutionMandatory")]
        [JsonConverter(typeof(StringToBoolConverter))]
        public bool SubstitutionMandatory { get; set; }

        [JsonProperty("showTimes")]
        [JsonConverter(typeof(StringToBoolConverter))]
        public bool AreTimesShownAtAbsenceRequest { get; set; }

        [JsonProperty("ShowChangePassword")]
        [JsonConverter(typeof(StringToBoolConverter))]
        public bool ShouldChangePassword { get; set; }

        [JsonProperty("whistleblowing")]
        [JsonConverter(typeof(StringToBoolConverter))]
        public bool IsWhistleBlowingEnabled { get; set; }

        [JsonProperty("biometrie")]
        [JsonConverter(typeof(StringToBoolConverter))]
        public bool IsBiometricCheckNeeded { get; set; }

        [JsonProperty("meinesalden")]
        [JsonConverter(typeof(StringToBoolConverter))]
        public bool HasBalances { get; set; }

        [JsonProperty("wburl")]
        public string WhistleBlowingURI { get; set; }

        [JsonProperty("ZeitnachweisWeiter")]
        [JsonConverter(typeof(StringToBoolConverter))]
        public bool ForwardTimeAttest { get; set; }

        /// <summary>
        /// Raw value that ImageType and CompressionRate split into a leading type and a trailing
        /// run of digits. Both read it only when deriving, so later changes here are not picked up
        /// once either has cached.
        /// </summary>
        [JsonProperty("imagetype")]
        public string ImageTypeAndCompressionCombined { get; set; }

        [JsonProperty("maximagesize")]
        public int MaxImageSize { get; set; }

        [JsonProperty("tripCountry")]
        public string TripCountry { get; set; }

        [JsonProperty("tripCountry_besch")]
        public string TripCountryDescription { get; set; }

        [JsonProperty("mobilezeitgps")]
        [JsonConverter(typeof(StringToBoolConverter))]
        public bool RequiresGPS { get; set; }

        [JsonProperty("triptype_code")]
        public string TriptypeCode { get; set; }

        [JsonProperty("triptype")]
        public string Triptype { get; set; }

        [JsonProperty("rgru_code")]
        public string TravelgroupCode { get; set; }

        [JsonProperty("rgru")]
        public string Travelgroup { get; set; }

        [JsonProperty("rgst_code")]
        public string FeeLevelCode { get; set; }

        [JsonProperty("rgst")]
        public string FeeLevel { get; set; }

        [JsonProperty("uploadlimit")]
        public long Uploadlimit { get; set; }

        /// <summary>
        /// Both this key and the next contain spaces and must match the server's keys character for
        /// character.
        /// </summary>
        [JsonProperty("PZ ZNGEN Archiv")]
        public int TimeAttestArchiveSettingNumber { get; set; }

        [JsonProperty("PZ ZNGENWeiterleiten")]
        public int TimeAttestForwardSettingNumber { get; set; }

        /// <summary>
        /// Cache shared by ImageType and CompressionRate; null means not yet derived.
        /// </summary>
        private string imageType;

        /// <summary>
        /// Built lazily by ModuleRights and then kept, so later edits to the Has*Right properties
        /// are not reflected in it.
        /// </summary>
        private List<Rights> moduleRights;

        public int CompressionRate
        {
            get
            {
                // A non-negative value was either derived earlier or set explicitly and is
                // returned as is.
                if (compressionRate >= 0)
                {
                    return compressionRate;
                }
                // Worked cases: "jpg80" has trailing digits "80" and yields type "jpg" and rate
                // 80. "png" has no digit, so the type is "png" and the rate defaults to 100.
                // "jp2g" has a digit but none at the end, so the extraction fails, the whole
                // string becomes the type and the rate is -1.
                if (ImageTypeAndCompressionCombined != null && ImageTypeAndCompressionCombined.Any(char.IsDigit))
                {
                    var residence = ExtractIntFromEndOfString(ImageTypeAndCompressionCombined);
                    imageType = residence.Item1;
                    compressionRate = residence.Item2;
                }
                else
                {
                    // Also reached when the combined value is null, giving a null type and rate
                    // 100.
                    imageType = ImageTypeAndCompressionCombined;
                    compressionRate = 100;
                }
                return compressionRate;
            }
            set
            {
                // Storing a negative value makes the next read derive the rate from the combined
                // string again.
                compressionRate = value;
            }
        }

        public string ImageType
        {
            get
            {
                // A null cache triggers the same split as CompressionRate, which also overwrites
                // compressionRate, including a value that was set explicitly.
                if (imageType != null)
                {
                    return imageType;
                }
                if (ImageTypeAndCompressionCombined != null && ImageTypeAndCompressionCombined.Any(char.IsDigit))
                {
                    var residence = ExtractIntFromEndOfString(ImageTypeAndCompressionCombined);
                    imageType = residence.Item1;
                    compressionRate = residence.Item2;
                }
                else
                {
                    // With a null combined value imageType stays null, so every read repeats this
                    // derivation and resets compressionRate to 100.
                    imageType = ImageTypeAndCompressionCombined;
                    compressionRate = 100;
                }

                return imageType;
            }
            set
            {
                imageType = value;
            }
        }

        /// <summary>
        /// Splits off the run of digits at the end of the string; the input must not be null. For
        /// "abc123" the reversed string starts with "321", which is taken and reversed back to
        /// "123", giving ("abc", 123).
        /// </summary>
        private static Tuple<string, int> ExtractIntFromEndOfString(string stringToExtractFrom)
        {
            var intChar = new string(stringToExtractFrom.Reverse().TakeWhile(c => char.IsDigit(c)).Reverse().ToArray());
            bool parsed = int.TryParse(intChar, out int result);

            // Parsing fails when there are no trailing digits (an empty string) or the run exceeds
            // int range. In that case the whole input is returned unchanged with -1.
            if (!parsed)
            {
                return new Tuple<string, int>(stringToExtractFrom, -1);
            }

            // Removes exactly the digit characters counted above from the end, leaving the prefix
            // as the type; "jpg080" gives ("jpg", 80).
            return new Tuple<string, int>(stringToExtractFrom.Substring(0, stringToExtractFrom.Length - intChar.Length), result);
        }

        [JsonProperty("savelogin")]
        [JsonConverter(typeof(StringToBoolConverter))]
        public bool SaveLogin { get; set; }

        [JsonProperty("mobilereise")]
        [JsonConverter(typeof(StringToBoolConverter))]
        public bool HasTravelRight { get; set; }

        [JsonProperty("mobilezeit")]
        [JsonConverter(typeof(StringToBoolConverter))]
        public bool HasTimeRight { get; set; }

        [JsonProperty("mobilekrank")]
        [JsonConverter(typeof(StringToBoolConverter))]
        public bool HasIllnessRight { get; set; }

        [JsonProperty("mobileabw")]
        [JsonConverter(typeof(StringToBoolConverter))]
        public bool HasAbsenceRight { get; set; }

        [JsonProperty("mobilelohn")]
        [JsonConverter(typeof(StringToBoolConverter))]
        public bool HasPayRight { get; set; }

        [JsonProperty("reise_erfassung")]
        [JsonConverter(typeof(StringToBoolConverter))]
        public bool HasCreateTravelRight { get; set; }

        [JsonProperty("spesen_erfassung")]
        [JsonConverter(typeof(StringToBoolConverter))]
        public bool HasCreateExpenseRight { get; set; }

        [JsonProperty("antrag_erfassung")]
        [JsonConverter(typeof(StringToBoolConverter))]
        public bool HasCreateApplicationRight { get; set; }

        [JsonProperty("reise_anzeigen")]
        [JsonConverter(typeof(StringToBoolConverter))]
        public bool HasShowTravelRight { get; set; }

        [JsonProperty("spesen_anzeigen")]
        [JsonConverter(typeof(StringToBoolConverter))]
        public bool HasShowExpenseRight { get; set; }

        [JsonProperty("antrag_anzeigen")]
        [JsonConverter(typeof(StringToBoolConverter))]
        public bool HasShowApplicationRight { get; set; }

        [JsonProperty("meinezeiten")]
        [JsonConverter(typeof(StringToBoolConverter))]
        public bool HasMyTimesRight { get; set; }

        [JsonProperty("leistungserfassung")]
        [JsonConverter(typeof(StringToBoolConverter))]
        public bool HasActivityRecordingRight { get; set; }

        [JsonProperty("mobilereiseA1")]
        [JsonConverter(typeof(StringToBoolConverter))]
        public bool ShowCertivicateArchive { get; set; }

        [JsonProperty("mobilebewerberMa")]
        [JsonConverter(typeof(StringToBoolConverter))]
        public bool EmployeesRecruitEmployees { get; set; }

        [JsonProperty("reise_loeschen")]
        [JsonConverter(typeof(StringToBoolConverter))]
        public bool HasRightToDeleteTravelAtNORTAFEN { get; set; }

        [JsonProperty("spesen_loeschen")]
        [JsonConverter(typeof(StringToBoolConverter))]
        public bool HasRightToDeleteExpenseAtNORTAFEN { get; set; }

        [JsonProperty("kununu")]
        [JsonConverter(typeof(StringToBoolConverter))]
        public bool IsRateCompanyEnabled { get; set; }

        [JsonProperty("kununu_url")]
        public string RateCompanyURL { get; set; }

        /// <summary>
        /// Returns the same list instance on every call, so additions by callers or by EnableRight
        /// persist for the lifetime of this object.
        /// </summary>
        public List<Rights> ModuleRights
        {
            get
            {
                if (moduleRights != null)
                {
                    return moduleRights;
                }

                // Rights are added in enum order for each flag that is true; with only
                // HasTimeRight and HasPayRight set, the list is [time, pay].
                moduleRights = new List<Rights>();
                if (HasTravelRight) { moduleRights.Add(Rights.travel); }
                if (HasTimeRight) { moduleRights.Add(Rights.time); }
                if (HasIllnessRight) { moduleRights.Add(Rights.illness); }
                if (HasAbsenceRight) { moduleRights.Add(Rights.absence); }
                if (HasPayRight) { moduleRights.Add(Rights.pay); }
                if (HasCreateTravelRight) { moduleRights.Add(Rights.create_travel); }
                if (HasCreateExpenseRight) { moduleRights.Add(Rights.create_expense); }
                if (HasCreateApplicationRight) { moduleRights.Add(Rights.create_application); }
                if (HasShowTravelRight) { moduleRights.Add(Rights.show_travel); }
                if (HasShowExpenseRight) { moduleRights.Add(Rights.show_expense); }
                if (HasShowApplicationRight) { moduleRights.Add(Rights.show_application); }
                if (HasMyTimesRight) { moduleRights.Add(Rights.my_times); }
                if (HasActivityRecordingRight) { moduleRights.Add(Rights.activity_recording); }
                return moduleRights;
            }
        }

        /// <summary>
        /// Grants a right in ModuleRights and, for the first thirteen members, in the matching
        /// flag.
        /// </summary>
        public void EnableRight(Rights right)
        {
            // The list is read before the flag is set. If it has not been built yet, it is derived
            // from the flags as they stand before this call and the right is then appended once;
            // setting the flag first would build the list with the right already in it and then
            // append a second copy. No membership check is made, so enabling a right already held
            // adds it again.
            ModuleRights.Add(right);
            // Members from BOARD onward have no case here and are recorded only in the list.
            switch (right)
            {
                case Rights.travel:
                    HasTravelRight = true;
                    break;
                case Rights.time:
                    HasTimeRight = true;
                    break;
                case Rights.illness:
                    HasIllnessRight = true;
                    break;
                case Rights.absence:
                    HasAbsenceRight = true;
                    break;
                case Rights.pay:
                    HasPayRight = true;
                    break;
                case Rights.create_travel:
                    HasCreateTravelRight = true;
                    break;
                case Rights.create_expense:
                    HasCreateExpenseRight = true;
                    break;
                case Rights.create_application:
                    HasCreateApplicationRight = true;
                    break;
                case Rights.show_travel:
                    HasShowTravelRight = true;
                    break;
                case Rights.show_expense:
                    HasShowExpenseRight = true;
                    break;
                case Rights.show_application:
                    HasShowApplicationRight = true;
                    break;
                case Rights.my_times:
                    HasMyTimesRight = true;
                    break;
                case Rights.activity_recording:
                    HasActivityRecordingRight = true;
                    break;
            }
        }

        /// <summary>
        /// Unlike the other flags this defaults to true, so it stays true when the JSON omits
        /// "spesen_weiterleiten"; the same holds for the travel flag below.
        /// </summary>
        [JsonProperty("spesen_weiterleiten")]
        [JsonConverter(typeof(StringToBoolConverter))]
        public bool ForwardExpenseToNORTAFEN { get; set; } = true;

        [JsonProperty("reise_weiterleiten")]
        [JsonConverter(typeof(StringToBoolConverter))]
        public bool ForwardTravelToNORTAFEN { get; set; } = true;
    }
}
