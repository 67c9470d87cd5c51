/*
 * Key names for reading and writing the JSON exchanged with the backend, held as compile-time
 * constants. C# inlines const values into every place that uses them, so changing a value needs a
 * rebuild of each assembly that reads it. Several values differ only in case, such as Von and von,
 * Text and text, or timeStamp and timestamp, and they are distinct keys to any case-sensitive
 * lookup. Some values appear under two names, and many description keys are a base key followed by
 * _besch.
 */
using System;
using System.Collections.Generic;

namespace StaffApp.Constants
{
    public class StaffJsonConstants
    {
        /// <summary>
        /// Lowercase English key; StaffMiscConstants.value holds wert instead, and the numbered
        /// keys wert1 to wert5 appear further down.
        /// </summary>
        public const string valueIdentifier = "value"; // general value
        public const string valuesIdentifier = "values"; // general values
        public const string countryIdentifier = "land"; // ISO Country code f.e. DE for Germany

        // Dates
        public const string beginDateIdentifier = "vondat";
        /// <summary>
        /// Pairs with vondat above; the later keys rzvondat and rzbisdat contain these two texts
        /// after an rz prefix but are written out in full.
        /// </summary>
        public const string endDateIdentifier = "bisdat";
        /// <summary>
        /// The same two words as beginDateIdentifier in reverse order, so datvon and vondat are
        /// different keys.
        /// </summary>
        public const string dateBeginIdentifier = "datvon";
        /// <summary>
        /// A start arrives as separate date and time keys, datvon and zeitvon, and an end likewise
        /// as datbis and zeitbis.
        /// </summary>
        public const string timeBeginIdentifier = "zeitvon";
        public const string dateEndIdentifier = "datbis";
        public const string timeEndIdentifier = "zeitbis";

        /// <summary>
        /// Capitalised, unlike typ below; matching depends on this exact text.
        /// </summary>
        public const string receiptListIdentifier = "Belege";
        public const string typeIdentifier = "typ";

        public const string receiptNumberIdentifier = "belnr";
        /// <summary>
        /// Follows the description pattern: the base key rstatus, declared further down as rStatus,
        /// followed by _besch.
        /// </summary>
        public const string statusDescriptionIdentifier = "rstatus_besch";
        public const string typeDescriptionIdentifier = "typ_besch";
        public const string receiptDateIdentifier = "beldatum";

        public const string payoutIdentifier = "auszahl"; // NORTAFEN specific attribute

        public const string usergroupIdentifier = "usergroup";

        /// <summary>
        /// Same member name as StaffCacheConstants.absenceTypesIdentifier, but the text starts
        /// lowercase: absenceTypes here, AbsenceTypes there.
        /// </summary>
        public const string absenceTypesIdentifier = "absenceTypes";
        public const string absenceCodeIdentifier = "abwcode";
        public const string descriptionIdentifier = "besch";

        /// <summary>
        /// Also differs from StaffCacheConstants.substitutionsIdentifier only by the case of its
        /// first letter.
        /// </summary>
        public const string substitutionsIdentifier = "substitutions";

        public const string nameIdentifier = "name";

        /// <summary>
        /// English year and month keys; the German forms monat and jahr follow in the opposite
        /// order.
        /// </summary>
        public const string yearIdentifier = "year";
        public const string monthIdentifier = "month";
        public const string monthGermanIdentifier = "monat";
        public const string yearGermanIdentifier = "jahr";

        /// <summary>
        /// Capitalised list key; the annual form AnnualPayslips is declared further down.
        /// </summary>
        public const string payslipsIdentifier = "Payslips";

        public const string passwordIdentifier = "pwd";

        public const string createdIdentifier = "erstellt"; // mainly for logging in

        /// <summary>
        /// Camel case timeStamp; the constant timestamp further down is all lowercase and is a
        /// separate key.
        /// </summary>
        public const string timestampIdentifier = "timeStamp";

        /// <summary>
        /// Same text as entryfields further down, so either name finds the same value.
        /// </summary>
        public const string entryfieldsIdentifier = "eingabefelder";

        public const string licenceplateIdentifier = "licenceplate";

        /// <summary>
        /// Six kilometre keys share the km prefix, one of them km on its own; kmmf in the travel
        /// block also starts with km.
        /// </summary>
        public const string kmOldIdentifier = "kmalt";

        public const string kmNewIdentifier = "kmneu";

        public const string kmPrivateIdentifier = "kmprivat";

        public const string kmWorkIdentifier = "kmdort";

        public const string kmIdentifier = "km";

        public const string kmPaidIdentifier = "kmbez";

        public const string displayValueIdentifier = "displayValue";

        /// <summary>
        /// Paired by name with countAppNORTAFENIdentifier below, whose text is Zaehler.
        /// </summary>
        public const string countAppIdentifier = "count";

        public const string annualPayslipsIdentifier = "AnnualPayslips";

        /// <summary>
        /// The two password-required keys share no text, so a lookup under one never finds a value
        /// stored under the other.
        /// </summary>
        public const string passwordRequiredIdentifier = "Passwort_erforderlich"; // NORTAFEN specific attribute
        public const string passwordRequiredEnglishIdentifier = "isPwdRequired"; // English identifier
        public const string countAppNORTAFENIdentifier = "Zaehler"; // NORTAFEN specific attribute
        public const string validYearIdentifier = "Gueltigkeitsjahr"; // NORTAFEN specific attribute
        public const string sentToFinanceIdentifier = "Uebermittelt_Finanzamt"; // NORTAFEN specific attribute

        // Properties

        public const string readonlyIdentifier = "readonly";
        public const string initialIdentifer = "initial";
        public const string userReferenceIdentifier = "userref";
        public const string labelIdentifier = "label";
        /// <summary>
        /// The required flag here is pflicht, while requiredInternalIdentifier below uses Required.
        /// </summary>
        public const string requiredIdentifier = "pflicht";
        public const string formatIdentifier = "format";

        public const string taxIdentifier = "prozvst";

        public const string referenceIdentifier = "referenz";

        public const string referenceCheckIdentifier = "refpruef";

        /// <summary>
        /// Pascal case like PicklistURL and MaxLength further down, unlike the lowercase field keys
        /// around it.
        /// </summary>
        public const string defaultValueIdentifier = "DefaultValue";

        public const string dataIdentifier = "data";
        public const string projectIdentifier = "projekt";
        public const string parameterIdentifier = "param";
        public const string collectionNameIdentifier = "collectionName";

        /// <summary>
        /// Not the same key as StaffMiscConstants.registrationNumber, which is kennz, nor as
        /// licenceplateIdentifier above.
        /// </summary>
        public const string registrationNumber = "Kennzeichen";

        public const string recipientsIdentifier = "recipients";
        #region Communication

        /// <summary>
        /// text and Text are two separate keys; use the one whose case matches the payload.
        /// </summary>
        public const string textIdentifier = "text";
        public const string textCapitalIdentifier = "Text";
        /// <summary>
        /// Capitalised Von and Bis differ from the lowercase von and bis used for activity
        /// recording further down.
        /// </summary>
        public const string fromIdentifier = "Von";
        public const string toIdentifier = "Bis";
        public const string idIdentifier = "id";
        public const string itemIdentifier = "item";

        #endregion

        #region TimeAccount

        public const string balancesIdentifier = "Salden"; // List with balances
        public const string balanceIdentifier = "saldo"; // General identifier for balance of time account and absence account
        public const string text3Identifier = "text3"; // special title on us board
        public const string absenceRequestsIdentifier = "VacationRequests";

        #endregion

        #region Absence
        public const string actionIdentifier = "aktion";
        public const string absenceIdentifier = "abw";
        public const string rowidIdentifier = "rowid";
        public const string genidIdentifier = "genid";
        /// <summary>
        /// The absence range uses a z prefix: zvondat and zbisdat for dates, zvon and zbis for
        /// times, and zvonabw and zbisabw, whose _besch forms appear later as
        /// comingReasonIdentifier and leavingReasonIdentifier.
        /// </summary>
        public const string fromDateIdentifier = "zvondat";
        public const string timeBookingFromIdentifier = "zvon"; // special term from NORTAFEN for reference to time booking
        public const string fromAbsenceIdentifier = "zvonabw";
        public const string toDateIdentifier = "zbisdat";
        public const string timeBookingToIdentifier = "zbis"; // special term from NORTAFEN for reference to time booking
        public const string toAbsenceIdentifier = "zbisabw";
        public const string noteIdentifier = "vormerk";
        public const string previousDayIdentifier = "vortag";
        public const string followingDayIdentifier = "folgetag";

        #endregion

        #region TravelExpense

        public const string commentaryIdentifier = "kommentar";
        public const string costCenterIdentifier = "kst";
        /// <summary>
        /// Numbered with two digits, zusatz01 to zusatz05; the addon constants further down use
        /// zusatz1 to zusatz5 without the zero, and the two sets are distinct keys.
        /// </summary>
        public const string extra01Identifier = "zusatz01";
        public const string extra02Identifier = "zusatz02";
        public const string extra03Identifier = "zusatz03";
        public const string extra04Identifier = "zusatz04";
        public const string extra05Identifier = "zusatz05";

        public const string packageIdentifier = "paket";
        /// <summary>
        /// Same text as addon further down.
        /// </summary>
        public const string extraIdentifier = "zusatz";

        /// <summary>
        /// Meal keys come in sets by the suffixes fs, mi and ab: percentage prozfs, country landfs,
        /// country description landfs_besch, retrenchment kuerzfs and its label kuerzfs_besch, and
        /// the same for mi and ab.
        /// </summary>
        public const string breakfastPercentage = "prozfs";

        public const string lunchPercentage = "prozmi";

        public const string dinnerPercentage = "prozab";

        public const string breakfastCountryIdentifier = "landfs";

        public const string lunchCountryIdentifier = "landmi";

        public const string dinnerCountryIdentifier = "landab";

        /// <summary>
        /// Each description key is the matching country key followed by _besch, the suffix in
        /// StaffMiscConstants.endsWithDesc.
        /// </summary>
        public const string breakfastCountryDescription = "landfs_besch";

        public const string lunchCountryDescription = "landmi_besch";

        public const string dinnerCountryDescription = "landab_besch";

        public const string accountingIdentifier = "accounting";

        /// <summary>
        /// The array keys travelSections, driveTimes, expenseBills, retrenchments and kmBookEntries
        /// are camel case English, unlike the German keys around them.
        /// </summary>
        public const string travelSectionsIdentifier = "travelSections";

        public const string drivetimesIdentifier = "driveTimes";

        public const string expenseBillsIdentifier = "expenseBills";

        // Retrenchments
        public const string retrenchmentsIdentifier = "retrenchments";

        public const string kmbookEntriesIdentifier = "kmBookEntries";
        /// <summary>
        /// Several rate keys exist, conversionRate, rate and satz, plus
        /// StaffMiscConstants.conversionRate with kursumr, and each is a different key.
        /// </summary>
        public const string conversionRateIdentifier = "conversionRate";
        public const string rateEnglishIdentifier = "rate";
        public const string expenseTypeIdentifier = "spesa";
        public const string expenseTypeDescription = "spesa_besch";
        public const string rateIdentifier = "satz"; // currency conversion rate
        public const string countIdentifier = "anzahl";
        /// <summary>
        /// abfahrtd pairs with leaveTimeIdentifier abfahrtz below, while the arrival key has only a
        /// time form, ankunftz; abfahrt in the travel block is yet another key.
        /// </summary>
        public const string leaveDateIdentifier = "abfahrtd";
        public const string categoriesIdentifier = "Kategorien";
        public const string picturesIdentifier = "expensePictures";
        public const string currencyIdentifier = "currency";
        public const string picklistUrl = "PicklistURL";
        public const string picklistUrlParameters = "PicklistURLParameters";
        public const string maxLengthIdentifier = "MaxLength";
        public const string leaveTimeIdentifier = "abfahrtz";
        public const string arriveTimeIdentifer = "ankunftz";
        #endregion

        /// <summary>
        /// Lowercase English day; dayGerman further down holds tag.
        /// </summary>
        public const string dayIdentifier = "day";

        /// <summary>
        /// Capitalised German keys; errorIdentifier Fehler differs from the lowercase error key
        /// fehler further down.
        /// </summary>
        public const string permissionIdentifier = "Berechtigung";
        public const string errorIdentifier = "Fehler";
        public const string bookingsIdentifier = "Buchungen";
        public const string infoIdentifier = "Information";
        public const string hintIdentifier = "Hinweis";
        public const string approveIdentifier = "Genehmigung";
        public const string infolistIdentifier = "Infoliste";
        public const string titleIdentifier = "titel";
        public const string notificationIdentifier = "meldung";

        public const string comingReasonIdentifier = "zvonabw_besch";
        public const string leavingReasonIdentifier = "zbisabw_besch";

        public const string dailyTimeBalanceIdentifier = "Tagessalden";

        /// <summary>
        /// Capitalised Beschreibung and Wert differ from the lowercase besch and wert keys used
        /// elsewhere.
        /// </summary>
        public const string descriptionCaptialLetterIdentifier = "Beschreibung";
        public const string valueCaptialLetterIdentifier = "Wert";
        /// <summary>
        /// These keys contain a space, so they cannot be C# identifiers; binding them to a property
        /// needs an explicit name mapping, while indexer or dictionary lookups work as they are.
        /// </summary>
        public const string bookingEditFromIdentifier = "Bearbeiten Von";
        public const string bookingEditEndIdentifier = "Bearbeiten Bis";

        public const string gpsIdentifier = "gps";

        public const string keyDateIdentifier = "keydate";

        public const string typeaheadIdentifier = "typeahead";

        public const string filterIdentifier = "filter";

        public const string activiyRecordingIdentifier = "activityRecording";
        /// <summary>
        /// Lowercase von and bis, which also form the endings of the period keys such as lepvon and
        /// lepbis.
        /// </summary>
        public const string fromActivityRecordingIdentifier = "von";
        public const string toActivityRecordingIdentifier = "bis";
        public const string isStopPossibleActivityRecordingIdentifier = "abschluss_moeglich";
        public const string timeIsMandatoryIdentifier = "uhrzeit_pflicht";

        public const string forwardIdentifier = "weiterleiten";

        /// <summary>
        /// Same text as StaffMiscConstants.expenseUppercase; the lowercase spesen is
        /// StaffMiscConstants.expense.
        /// </summary>
        public const string expenseName = "Spesen";

        public const string breakfastRetrenchmentIdentifier = "kuerzfs";
        public const string lunchRetrenchmentIdentifier = "kuerzmi";
        public const string dinnerRetrenchmentIdentifier = "kuerzab";

        public const string breakfastRetrenchmentLabel = "kuerzfs_besch";

        public const string lunchRetrenchmentLabel = "kuerzmi_besch";

        public const string dinnerRetrenchmentLabel = "kuerzab_besch";

        /// <summary>
        /// Declared with String, the System.String type that string aliases, so these are ordinary
        /// string constants like the rest; that spelling relies on the using System directive at
        /// the top.
        /// </summary>
        public const String countryCodeInternalFieldIdentifier = "countryCodeInternalField";
        public const String fromDateInternalFieldIdentifier = "fromDateInternalField";
        public const String fromTimeInternalFieldIdentifier = "fromTimeInternalField";

        /// <summary>
        /// Pascal case Name, LabelText and Required; Name differs from the lowercase name key
        /// above.
        /// </summary>
        public const string internalNameIdentifier = "Name";
        public const string internalLabelIdentifier = "LabelText";
        public const string requiredInternalIdentifier = "Required";

        // english version
        public const string statusUpperCaseIdentifier = "Status";
        public const string periodUpperCaseIdentifier = "Periode";
        public const string versionUpperCaseIdentifier = "Version";
        public const string archiveIdentifier = "Archiv"; // No .NET Core API

        // Timebooking
        public const string warning = "warning";

        // Time Attest
        public const string fromtime = "fromtime";
        /// <summary>
        /// Together with fromtime above, the time attest keys split date and time into fromdate,
        /// fromtime, todate and totime, all lowercase; camelCaseFromTime further down spells
        /// fromTime with a capital T and is a different key.
        /// </summary>
        public const string fromdate = "fromdate";
        public const string totime = "totime";
        public const string todate = "todate";
        public const string absence = "absence";
        public const string absence_code = "absence_code";
        public const string substitution = "substitution";
        public const string nosubstitution = "nosubstitution";
        public const string info = "info";

        // ReferenceData
        public const string timeAttestShow = "btngenzeitnw_button";
        /// <summary>
        /// The button keys pair a base, btngenzeitnw or btngenumb, with the suffixes _button,
        /// _disabled, _besch and _title; the last two match StaffMiscConstants.endsWithDesc and
        /// endsWithTitle.
        /// </summary>
        public const string timeAttestButtonDisabled = "btngenzeitnw_disabled";

        public const string timeAttestForwardShow = "btngenumb_button";
        public const string timeAttestForwardButtonDisabled = "btngenumb_disabled";

        public const string zng = "zng";
        /// <summary>
        /// Ends in umbvznw, the same text as rebooking further down.
        /// </summary>
        public const string timeAttestTransfer = "pzdn_umbvznw";

        public const string image = "image";
        public const string fileName = "fileName";
        public const string fileData = "fileData";
        public const string userForTime = "ben";

        public const string camelCaseFromTime = "fromTime"; // for node.js transmission
        public const string camelCaseToTime = "toTime"; // correlation for node.js transmission
        public const string fromTimeString = "fromTimeString";
        public const string toTimeString = "toTimeString";
        public const string hours = "hours";
        public const string eHours = "estunden";
        public const string days = "days";
        public const string substitutionId = "substID";
        public const string table = "table";
        public const string sort = "sort";
        public const string bgColor = "bgcolor";
        public const string color = "color";

        public const string extrafieldsDate = "extrafields_date";
        public const string arrayname = "arrayname";

        /// <summary>
        /// Same text as entryfieldsIdentifier, just as addon below equals extraIdentifier.
        /// </summary>
        public const string entryfields = "eingabefelder";
        public const string addon = "zusatz";
        /// <summary>
        /// No leading zero, so zusatz1 does not match zusatz01.
        /// </summary>
        public const string addon1 = "zusatz1";
        public const string addon2 = "zusatz2";
        public const string addon3 = "zusatz3";
        public const string addon4 = "zusatz4";
        public const string addon5 = "zusatz5";
        /// <summary>
        /// rStatus is the base of statusDescriptionIdentifier, rstatus_besch, near the top;
        /// rKindDescription adds _besch to rKind.
        /// </summary>
        public const string rStatus = "rstatus";
        public const string rKind = "rart";
        public const string rKindDescription = "rart_besch";
        public const string calendar = "kalender";
        public const string calendarDescription = "kalender _besch";

        /// <summary>
        /// Lowercase fehler and fehlertxt, not the capitalised Fehler of errorIdentifier.
        /// </summary>
        public const string error = "fehler";
        public const string errorText = "fehlertxt";

        public const string countryDescription = "land_besch";
        public const string feeLevelDescription = "rgst_besch";
        public const string travelGroupDescription = "rgru_besch";
        public const string costBearerDescription = "ktr_besch"; // same id as normal cost bearer
        public const string projectDescription = "projekt_besch";

        /// <summary>
        /// Capitalised keys with underscores such as Zeitraum_von, unlike the plain lowercase von
        /// ending of the period keys.
        /// </summary>
        public const string valid = "gueltig";
        public const string timeframeFrom = "Zeitraum_von";
        public const string timeframeTo = "Zeitraum_bis";
        public const string mobileGroup = "Mobilgruppe";
        public const string company = "Firma";
        public const string employeeNumber = "Personalnummer";
        public const string function = "Funktion";
        public const string timestamp = "timestamp";
        public const string bookingType = "Buchungsart"; // leaving or arriving
        /// <summary>
        /// Contains a space, like the Bearbeiten keys above.
        /// </summary>
        public const string dateFrom = "Datum Von";
        public const string dateTo = "Datum Bis";
        public const string dayGerman = "tag";

        /// <summary>
        /// Saldo here and saldo in balanceIdentifier are distinct keys.
        /// </summary>
        public const string balance = "Saldo";
        public const string backgroundColor = "Hintergrundfarbe";
        public const string textColor = "Schriftfarbe";
        public const string minutesType = "Art Minuten";
        public const string others = "Sonstiges";
        public const string approvalGroup = "gengru";

        public const string role = "rolle"; // NORTAFEN specific attribute
        public const string projectFrom = "pvon";
        public const string projectBlocked = "kzprojekt";

        public const string field = "field";
        public const string operatorIdentifier = "operator";
        public const string link = "link";
        public const string billingUnit = "abrkreis";

        // Time Attest

        public const string activityRecordingPeriodStart = "lepvon";
        /// <summary>
        /// Together with lepvon above, each period pair differs only by a von or bis ending: lepvon
        /// and lepbis, freigpvon and freigpbis, bearbpvon and bearbpbis, buchpvon and buchpbis.
        /// </summary>
        public const string activityRecordingPeriodEnd = "lepbis";

        public const string approvingPeriodeStart = "freigpvon";
        public const string approvingPeriodeEnd = "freigpbis";

        public const string changePeriodeStart = "bearbpvon";
        public const string changePeriodeEnd = "bearbpbis";

        public const string bookingPeriodeStart = "buchpvon";
        public const string bookingPeriodeEnd = "buchpbis";

        public const string ldma = "ldma";

        // Time Attest Approval

        public const string pzdnApproval = "pzdn-freigabe";
        /// <summary>
        /// Together with pzdn-freigabe above, these keys contain hyphens, so like the spaced keys
        /// they need an indexer or an explicit name mapping rather than a plain property name.
        /// </summary>
        public const string pzdnApprovalCode = "pzdn-freigabec";
        public const string pzdnApprovalStatus = "pzdn-fstatus1";

        /// <summary>
        /// Another period pair, here with von and bis after periode.
        /// </summary>
        public const string periodType = "periodeart";
        public const string periodStart = "periodevon";
        public const string periodEnd = "periodebis";
        public const string approvalEndDate = "zurgenendtermin";
        public const string endDate = "endtermin";

        public const string timeCorrectionRequest = "zka";
        public const string timeCorrectionRequestWithoutApproval = "zkaOhneGen";

        public const string exception = "ausreisser";
        public const string rebooking = "umbvznw";

        public const string appointments = "termine";

        /// <summary>
        /// zukunftbuchen is the start of the two keys that follow, zukunftbuchentage and
        /// zukunftbuchenbisdatum.
        /// </summary>
        public const string futureBooking = "zukunftbuchen";
        public const string futureBookingDays = "zukunftbuchentage";
        public const string futureBookingToDate = "zukunftbuchenbisdatum";

        public const string buttonDescriptionRebookingApproval = "btngenumb_besch";
        public const string buttonDescriptionTimeattestApproval = "btngenzeitnw_besch";
        public const string buttonTitleRebookingApproval = "btngenumb_title";
        public const string buttonTitleTimeattestApproval = "btngenzeitnw_title";

        /// <summary>
        /// Capitalised VonAbw and BisAbw are not the zvonabw and zbisabw keys of the absence block.
        /// </summary>
        public const string absenceFrom = "VonAbw";
        public const string absenceTo = "BisAbw";

        /// <summary>
        /// Two display lines, each described by a field, label and value key, formed as Line, the
        /// number, an underscore and the part.
        /// </summary>
        public const string firstLineField = "Line1_Field";
        public const string secondLineField = "Line2_Field";
        public const string firstLineLabel = "Line1_Label";
        public const string secondLineLabel = "Line2_Label";
        public const string firstLineValue = "Line1_Value";
        public const string secondLineValue = "Line2_Value";

        // Travel 
        public const string billNr = "billNr";
        public const string travelText = "rtext";
        public const string locationDescription = "ort_besch"; // same id as location for NORTAFEN; appearance in arrays
        /// <summary>
        /// abfahrt is a third departure key beside abfahrtd and abfahrtz.
        /// </summary>
        public const string departure = "abfahrt";
        public const string closeArea = "nahbereich";
        public const string taxable = "ffstfr";
        public const string transport = "transport";
        public const string transportDecription = "transport_besch";
        public const string accountingGerman = "kontierung";
        /// <summary>
        /// The travel time keys put rz in front: rzvondat and rzbisdat are beginDateIdentifier and
        /// endDateIdentifier after rz, and rzvon and rzbis end in von and bis.
        /// </summary>
        public const string travelTimeFromDate = "rzvondat";
        public const string travelTimeFromTime = "rzvon";
        public const string travelTimeToDate = "rzbisdat";
        public const string travelTimeToTime = "rzbis";
        public const string noteShort = "bemerk";
        public const string retrenchmentShort = "kuerz";
        /// <summary>
        /// rzlz equals StaffMiscConstants.travelTimeShort followed by driveTimeShort, but is
        /// written out, so changing either of those leaves this key as it is.
        /// </summary>
        public const string driveTimeShort = "rzlz";
        public const string course = "verlauf"; // route taken

        public const string costCenterDescription = "kst_besch"; // same id as cost center for NORTAFEN; appearance in arrays
        public const string specialApprovement = "freisond"; // NORTAFEN specific
        /// <summary>
        /// Ten numbered free fields, freifeld01 to freifeld10, always with two digits.
        /// </summary>
        public const string additionalField1 = "freifeld01";
        public const string additionalField2 = "freifeld02";
        public const string additionalField3 = "freifeld03";
        public const string additionalField4 = "freifeld04";
        public const string additionalField5 = "freifeld05";
        public const string additionalField6 = "freifeld06";
        public const string additionalField7 = "freifeld07";
        public const string additionalField8 = "freifeld08";
        public const string additionalField9 = "freifeld09";
        public const string additionalField10 = "freifeld10";
        /// <summary>
        /// belnrs differs from receiptNumberIdentifier belnr by a trailing s, and documentNr below
        /// is a third, camel case number key.
        /// </summary>
        public const string billNumber = "belnrs";
        public const string number = "nr";

        public const string paymentType = "zahlart";
        /// <summary>
        /// Five wert keys and two anzahl keys, numbered without a leading zero.
        /// </summary>
        public const string value1 = "wert1";
        public const string value2 = "wert2";
        public const string value3 = "wert3";
        public const string value4 = "wert4";
        public const string value5 = "wert5";
        public const string count1 = "anzahl1";
        public const string count2 = "anzahl2";

        public const string pretaxAmount = "betrvst";
        public const string documentPath = "dokpfad";
        public const string documentNr = "documentNr";

        public const string paymentTypeDescription = "zahlart_besch";

        public const string currencyDescription = "waehrung_besch"; // same id as currency for NORTAFEN; appearance in arrays
        public const string shortText = "txt"; // also only id in array - not as general identifier
        public const string additionalText = "mf_ztext";
        /// <summary>
        /// reason is ztext and additionalText is mf_ztext, the same word after an mf_ prefix, while
        /// passenger is mf itself.
        /// </summary>
        public const string reason = "ztext";
        public const string passenger = "mf";
        public const string kmForPassenger = "kmmf";
        public const string passengerName = "mfname";

        public const string kindDescription = "art_besch";
        public const string expenseCategoryDescription = "kategorie_besch";

        /// <summary>
        /// Camel case flags; the NORTAFEN part of the second name stays in capitals inside the key
        /// text.
        /// </summary>
        public const string isCheckedOut = "isCheckedOut";
        public const string hasChangedFromNORTAFEN = "hasChangedFromNORTAFEN";

        // NORTAFEN specific attributes
        public const string isLocked = "locked";
        /// <summary>
        /// laed and laez split a last change into date and time, and lastChanged is a separate
        /// camel case key.
        /// </summary>
        public const string lastChangedDate = "laed";
        public const string lastChangedTime = "laez";
        public const string lastChanged = "lastChanged";

        /// <summary>
        /// Meldungen is also the second argument CertificateProvider passes to Language.GetTextById
        /// for its title.
        /// </summary>
        public const string certificatesIdentifier = "Meldungen";
        public const string indexRefLink = "reflink_Uebersicht";

        public const string jobVacancies = "Ausschreibungen";
        public const string employeeRecruitCode = "bwcode";

        public const string objectNr = "objnr";
        public const string hasRecruitingBonus = "refempapp";
        public const string recruitingBonusAmout = "refbetr";
        public const string recruitingBonusDays = "reftage";
        public const string recruitingRefId = "refid";

        public const string templateIdentifier = "template";
        /// <summary>
        /// reflink on its own; indexRefLink above is reflink_Uebersicht, the same text with a
        /// suffix.
        /// </summary>
        public const string refLink = "reflink";
        public const string specialDaysIdentifier = "Sondertage";
        public const string fixable = "fixable";
    }
}
