/*
 * Keeps an in-memory table of UI texts keyed by numeric id, filled from the middleware label
 * service or pushed in by callers, and serves them with optional placeholder substitution.
 * FillLangDictFromMiddleWare sends the logged-on user's languages as query values, stores each
 * returned label, then raises Loaded. GetTextById falls back to a caller-supplied default for ids
 * not loaded yet. UpdateParameterForTranslation attaches parameter values per text id, and
 * TranslationText.ParameterizedText applies them on each read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Com.Sage.AllaRix.Reusable.Communication;
using Com.Sage.AllaRix.Reusable.Localization.Models;
using Com.Sage.AllaRix.Reusable.Logging;
using Com.Sage.AllaRix.Reusable.SessionManagement;

namespace Com.Sage.AllaRix.Reusable.Localization
{
    public static class Language
    {
        /// <summary>
        /// Text ids by name; each name ends in the German text it stands for.
        /// </summary>
        public enum CodeID
        {
            p21_24_OK = 24,
            p21_51_Verbindungsfehler = 31,
            p21_d07_ServerkannminMinutenerreichba = 32,
            p6_d06_ZeitbuchungvomX = 443,
            p6_d06_ZeitbuchungvomX_Parameter_Datum = 1
        }

        /// <summary>
        /// Raised with a null sender once a middleware load finishes, even when no labels came
        /// back.
        /// </summary>
        public static EventHandler Loaded;

        public static string p21_24_OK => GetTextById((int)CodeID.p21_24_OK, "OK");

        public static string p21_51_Verbindungsfehler => GetTextById((int)CodeID.p21_51_Verbindungsfehler, "Verbindungsfehler");

        public static bool IsGerman
        {
            // Needs a region part: "de-DE" counts, the neutral name "de" does not.
            get { return CultureInfo.CurrentUICulture.Name.ToLower().StartsWith("de-"); }
        }

        /// <summary>
        /// Shared by all callers for the life of the process; entries are added or replaced but
        /// never removed.
        /// </summary>
        private static readonly Dictionary<int, TranslationText> knownTextes = new Dictionary<int, TranslationText>();

        public static string GetTextById(int id, string defaultText = "")
        {
            Logger.Debug("trying to gettextbyid for : " + id);
            // Below DEBUG the default is returned as given; otherwise the id is prefixed, so a
            // missing id 31 with default "Verbindungsfehler" reads "#31 Verbindungsfehler".
            var defaultText2 = Logger.LogLevel < LogLevel.DEBUG
                ? defaultText
                : $"#{id} {defaultText}";

            return knownTextes.ContainsKey(id) ? knownTextes[id].ParameterizedText : defaultText2;
        }

        public static async Task FillLangDictFromMiddleWare()
        {
            var uriParams = new LanguageUriParameter
            {
                UserLanguage = SessionHandling.Instance?.LoggedOnUser?.UserLanguage,
                SystemLanguage = SessionHandling.Instance?.LoggedOnUser?.SysLanguage
            };

            var result = await MiddlewareRequest.GetFromMiddleware<TranslationList>("label/labels", uriParams);
            var translations = result.Item1?.Translations;

            foreach (var translation in translations ?? new List<Translation>())
            {
                // A reload replaces the whole entry, so parameter values set earlier for that id
                // are lost.
                knownTextes[translation.Id] = new TranslationText { OriginalText = translation.Text };
            }


            // inform everyone that the language is now set
            Loaded?.Invoke(null, new EventArgs());
        }

        /// <summary>
        /// Only fills gaps: an id already loaded or pushed keeps its text.
        /// </summary>
        public static void PushTranslationIfNotSet(int translationId, string translationText)
        {
            if (knownTextes.ContainsKey(translationId))
                return;

            knownTextes[translationId] = new TranslationText { OriginalText = translationText };
        }

        public static void UpdateParameterForTranslation(int translationId, int parameterId, string parameterValue)
        {
            if (knownTextes.ContainsKey(translationId))
            {
                // Adds or overwrites one placeholder value, which shows on the next read.
                knownTextes[translationId].ParameterValues[parameterId] = parameterValue;
                return;
            }

            Logger.Error($"no translation for translationId {translationId} found");
        }
    }

    internal class TranslationText
    {
        public string OriginalText { get; set; }
        public Dictionary<int, string> ParameterValues { get; set; } = new Dictionary<int, string>();

        public string ParameterizedText
        {
            get
            {
                // Substitution runs only when values exist and the text has a "{$" marker; e.g. "A
                // {$1} B" with value 1 = "x" gives "A x B", and placeholders without a value stay
                // as written.
                if (ParameterValues.Count > 0 && OriginalText.Contains("{$"))
                {
                    var parameterizedText = OriginalText;
                    foreach (var parameterId in ParameterValues.Keys)
                    {
                        parameterizedText = parameterizedText.Replace("{$" + parameterId + "}", ParameterValues[parameterId]);
                    }

                    return parameterizedText;
                }

                return OriginalText;
            }
        }
    }
}
