/*
 * Holds the built-in translation table: each Localization entry pairs a language code from
 * Languages, a key string from LanguageKeys and the text for that pair. GetBasicList builds the
 * whole table as a new list on every call. LanguageKeys supplies the shared key strings, so an
 * entry is identified by its Language together with the key's string value. Dutch and English
 * carry the network, HTTP, synchronization, job, download, intro and validation texts, while
 * French carries only the intro and validation texts. Every entry in the table has Id 0.
 */
using System.Collections.Generic;

namespace StaffApp.Core.Store
{
    /// <summary>
    /// One translation entry: the key and language that identify it, and the text for that pair.
    /// </summary>
    public class Localization
    {
        /// <summary>
        /// Every entry built by GetBasicList sets Id to 0, so Id does not tell the built-in entries
        /// apart.
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// Holds the value of one LanguageKeys constant; since Id is always 0 in the built-in list,
        /// Key together with Language is what distinguishes entries.
        /// </summary>
        public string Key { get; set; }
        /// <summary>
        /// An int code taken from the Languages constants, such as Languages.nl; being a plain int
        /// rather than an enum, any number can be stored here.
        /// </summary>
        public int Language { get; set; }
        /// <summary>
        /// The text for Key in Language, kept exactly as written in the list below.
        /// </summary>
        public string LocalizedText { get; set; }

        /// <summary>
        /// Builds a new list on each call, so a caller may change or extend the result without
        /// affecting later calls. The order is Dutch, English, French, then the validation texts
        /// for all three languages. A language with no entry for a key simply has none here;
        /// French, for example, has no network, HTTP, state or download entries.
        /// </summary>
        public static List<Localization> GetBasicList()
        {
            // Entries are plain object initializers and nothing checks for a repeated pair of
            // Language and Key, so keeping pairs unique rests on whoever edits this list.
            return new List<Localization>
            {
	            #region Dutch

                new Localization() { Id = 0, Language = Languages.nl, Key = LanguageKeys.Network_Not_Connected, LocalizedText = "Geen verbinding met het netwerk" },
                new Localization() { Id = 0, Language = Languages.nl, Key = LanguageKeys.HttpRequest_Exception_UnknownError, LocalizedText = "Een onverwachte fout is opgetreden" },
                new Localization() { Id = 0, Language = Languages.nl, Key = LanguageKeys.HttpRequest_WebException_ConnectionFailed, LocalizedText = "Er kon geen verbinding gemaakt worden" },
				new Localization() { Id = 0, Language = Languages.nl, Key = LanguageKeys.HttpRequest_WebException_ConnectionInterupted, LocalizedText = "De verbinding werd verbroken" },
				new Localization() { Id = 0, Language = Languages.nl, Key = LanguageKeys.HttpRequest_WebException_UnknownError, LocalizedText = "De verbinding is onverwacht verbroken" },

                new Localization() { Id = 0, Language = Languages.nl, Key = LanguageKeys.SynchronizationState_Waiting, LocalizedText = "wachten" },
                new Localization() { Id = 0, Language = Languages.nl, Key = LanguageKeys.SynchronizationState_InProgress, LocalizedText = "bezig..." },
                new Localization() { Id = 0, Language = Languages.nl, Key = LanguageKeys.SynchronizationState_Finished, LocalizedText = "klaar" },
                new Localization() { Id = 0, Language = Languages.nl, Key = LanguageKeys.SynchronizationState_Faulted, LocalizedText = "fout opgetreden" },

				new Localization() { Id = 0, Language = Languages.nl, Key = LanguageKeys.JobState_Waiting, LocalizedText = "wachten" },
				new Localization() { Id = 0, Language = Languages.nl, Key = LanguageKeys.JobState_InProgress, LocalizedText = "bezig..." },
				new Localization() { Id = 0, Language = Languages.nl, Key = LanguageKeys.JobState_Finished, LocalizedText = "klaar" },
				new Localization() { Id = 0, Language = Languages.nl, Key = LanguageKeys.JobState_Faulted, LocalizedText = "fout opgetreden" },

				new Localization() { Id = 0, Language = Languages.nl, Key = LanguageKeys.Downloading_Translations, LocalizedText = "Ophalen vertalingen" },
                new Localization() { Id = 0, Language = Languages.nl, Key = LanguageKeys.Downloading_Configuration, LocalizedText = "Ophalen configuratie" },
                new Localization() { Id = 0, Language = Languages.nl, Key = LanguageKeys.Downloading_Feedback_Items, LocalizedText = "Ophalen feedback items" },

                new Localization() { Id = 0, Language = Languages.nl, Key = LanguageKeys.Intro_Skip_Text, LocalizedText = "Overslaan" },
				new Localization() { Id = 0, Language = Languages.nl, Key = LanguageKeys.Intro_Step1_Text, LocalizedText = "Raadpleeg je planning onderweg" },
				new Localization() { Id = 0, Language = Languages.nl, Key = LanguageKeys.Intro_Step2_Text, LocalizedText = "Registreer je tijd" },
				new Localization() { Id = 0, Language = Languages.nl, Key = LanguageKeys.Intro_Step3_Text, LocalizedText = "Raadpleeg je documenten & vraag vakantie aan" },

				#endregion

				#region English

				new Localization() { Id = 0, Language = Languages.en, Key = LanguageKeys.Network_Not_Connected, LocalizedText = "No Network Available" },
                new Localization() { Id = 0, Language = Languages.en, Key = LanguageKeys.HttpRequest_Exception_UnknownError, LocalizedText = "An unknown error occurred" },
                new Localization() { Id = 0, Language = Languages.en, Key = LanguageKeys.HttpRequest_WebException_ConnectionFailed, LocalizedText = "Failed to establish a connection" },
				new Localization() { Id = 0, Language = Languages.en, Key = LanguageKeys.HttpRequest_WebException_ConnectionInterupted, LocalizedText = "The connection was interrupted" },
				new Localization() { Id = 0, Language = Languages.en, Key = LanguageKeys.HttpRequest_WebException_UnknownError, LocalizedText = "The connection failed unexpectedly" },

				new Localization() { Id = 0, Language = Languages.en, Key = LanguageKeys.SynchronizationState_Waiting, LocalizedText = "faiting" },
				new Localization() { Id = 0, Language = Languages.en, Key = LanguageKeys.SynchronizationState_InProgress, LocalizedText = "busy..." },
                new Localization() { Id = 0, Language = Languages.en, Key = LanguageKeys.SynchronizationState_Finished, LocalizedText = "finished" },
                new Localization() { Id = 0, Language = Languages.en, Key = LanguageKeys.SynchronizationState_Faulted, LocalizedText = "error occured" },

                new Localization() { Id = 0, Language = Languages.en, Key = LanguageKeys.JobState_Waiting, LocalizedText = "waiting" },
				new Localization() { Id = 0, Language = Languages.en, Key = LanguageKeys.JobState_InProgress, LocalizedText = "busy..." },
				new Localization() { Id = 0, Language = Languages.en, Key = LanguageKeys.JobState_Finished, LocalizedText = "finished" },
				new Localization() { Id = 0, Language = Languages.en, Key = LanguageKeys.JobState_Faulted, LocalizedText = "error occured" },

				new Localization() { Id = 0, Language = Languages.en, Key = LanguageKeys.Downloading_Translations, LocalizedText = "Downloading translations" },
                new Localization() { Id = 0, Language = Languages.en, Key = LanguageKeys.Downloading_Configuration, LocalizedText = "Downloading configuration" },
                new Localization() { Id = 0, Language = Languages.en, Key = LanguageKeys.Downloading_Feedback_Items, LocalizedText = "Downloading feedback items" },

                new Localization() { Id = 0, Language = Languages.en, Key = LanguageKeys.Intro_Skip_Text, LocalizedText = "Skip" },
				new Localization() { Id = 0, Language = Languages.en, Key = LanguageKeys.Intro_Step1_Text, LocalizedText = "Consult your planning on the road" },
				new Localization() { Id = 0, Language = Languages.en, Key = LanguageKeys.Intro_Step2_Text, LocalizedText = "Register your time" },
				new Localization() { Id = 0, Language = Languages.en, Key = LanguageKeys.Intro_Step3_Text, LocalizedText = "Consult your documents and request vacation " },

				#endregion

				#region French

				new Localization() { Id = 0, Language = Languages.fr, Key = LanguageKeys.Intro_Skip_Text, LocalizedText = "Passer" },
				new Localization() { Id = 0, Language = Languages.fr, Key = LanguageKeys.Intro_Step1_Text, LocalizedText = "Consulter votre planning en route" },
				new Localization() { Id = 0, Language = Languages.fr, Key = LanguageKeys.Intro_Step2_Text, LocalizedText = "Enregistrer votre temps" },
				new Localization() { Id = 0, Language = Languages.fr, Key = LanguageKeys.Intro_Step3_Text, LocalizedText = "Consulter vos documents & demander des vacances" },

				#endregion

				#region Validation

				// Dutch
				new Localization() { Id = 0, Language = Languages.nl, Key = LanguageKeys.Validation_FormError_NotAllValid, LocalizedText = "Foutieve inloggegevens" },

				// English
				new Localization() { Id = 0, Language = Languages.en, Key = LanguageKeys.Validation_FormError_NotAllValid, LocalizedText = "Invalid login data" },

				// French
				new Localization() { Id = 0, Language = Languages.fr, Key = LanguageKeys.Validation_FormError_NotAllValid, LocalizedText = "Données de connexion incorrectes" },

				new Localization() { Id = 0, Language = Languages.nl, Key = LanguageKeys.Validation_Required, LocalizedText = "Verplicht" },
				new Localization() { Id = 0, Language = Languages.en, Key = LanguageKeys.Validation_Required, LocalizedText = "Required" },
				new Localization() { Id = 0, Language = Languages.fr, Key = LanguageKeys.Validation_Required, LocalizedText = "Obligatoire" },


				#endregion
			};

        }
    }

    /// <summary>
    /// String constants used as Key values. Because they are const, their values are compiled into
    /// every place that uses them, so changing a value means rebuilding that code, and it also
    /// changes which stored entries carry the key.
    /// </summary>
    public class LanguageKeys
    {
        /// <summary>
        /// Keys for network availability and failed HTTP requests: a general error, a failed
        /// connection, an interrupted connection and an unknown web error.
        /// </summary>
        public const string Network_Not_Connected = "Network_Not_Connected";
		public const string HttpRequest_Exception_UnknownError = "HttpRequest_Exception_UnknownError";
		public const string HttpRequest_WebException_ConnectionFailed = "HttpRequest_WebException_ConnectionFailed";
		public const string HttpRequest_WebException_ConnectionInterupted = "HttpRequest_WebException_ConnectionInterupted";
		public const string HttpRequest_WebException_UnknownError = "HttpRequest_WebException_UnknownError";

		/// <summary>
		/// The synchronization and job groups each cover the same four stages: waiting, in
		/// progress, finished and faulted. Both groups have Dutch and English texts only.
		/// </summary>
		public const string SynchronizationState_Waiting = "SynchronizationState_Waiting";
		public const string SynchronizationState_InProgress = "SynchronizationState_InProgress";
		public const string SynchronizationState_Finished = "SynchronizationState_Finished";
		public const string SynchronizationState_Faulted = "SynchronizationState_Faulted";

		public const string JobState_Waiting = "JobState_Waiting";
		public const string JobState_InProgress = "JobState_InProgress";
		public const string JobState_Finished = "JobState_Finished";
		public const string JobState_Faulted = "JobState_Faulted";

        /// <summary>
        /// Keys for progress texts while translations, configuration and feedback items are
        /// downloaded.
        /// </summary>
        public const string Downloading_Translations = "Downloading_Translations";
        public const string Downloading_Configuration = "Downloading_Configuration";
        public const string Downloading_Feedback_Items = "Downloadin_Feedback_Items";

        /// <summary>
        /// Keys for the intro: a skip label and three step texts. Together with the validation
        /// keys, these are the only keys that have French texts.
        /// </summary>
        public const string Intro_Skip_Text = "Intro_Skip_Text";
        public const string Intro_Step1_Text = "Intro_Step1_Text";
        public const string Intro_Step2_Text = "Intro_Step2_Text";
        public const string Intro_Step3_Text = "Intro_Step3_Text";

		/// <summary>
		/// Keys for a form-level error and a required-field message, each present in Dutch, English
		/// and French.
		/// </summary>
		public const string Validation_FormError_NotAllValid = "Validation_FormError_NotAllValid";
		public const string Validation_Required = "Validation_Required";
	}
}
