/*
 * Turns a field configuration (InputfieldModel) into a UI element for a form. GetDisplayElement
 * picks a read-only display element or an editable input element based on the field's Readonly
 * flag and its Type string. It then fills in an initial value taken from the field itself or,
 * failing that, from a property of the logged-on user. Fields that point at reference data get a
 * picklist URL and parameters. These come either from the field's Data, Object and Method when
 * filters are configured, or from ComputePickListBehaviour, which maps the reference name to a
 * backend endpoint. Every picklist parameter set built here starts with the current user session.
 */
using System.Collections.Generic;
using System.Linq;
using Com.Sage.AllaRix.Reusable.ExtensionMethods;
using Com.Sage.AllaRix.Reusable.SessionManagement;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StaffApp.Models;

namespace StaffApp.UIElements
{
    /// <summary>
    /// Erzeugt die Anzeige-Komponenten für die Maske
    /// </summary>
    public class DisplayElementFactory
    {
        /// <summary>
        /// Erstellt das entsprechende Anzeige-Element je nach Konfiguration
        /// </summary>
        /// <param name="feld">Konfiguration des Feldes</param>
        /// <param name="shouldSetDefaultValue">Soll Default-Wert gesetzt werden?</param>
        /// <param name="isElementReadOnly">Wird das Element als readonly angezeigt?</param>
        /// <returns>Anzeige-Element oder <c>Fehler</c>, falls nicht unterstützt</returns>
        public static DisplayElement GetDisplayElement(InputfieldModel feld, bool shouldSetDefaultValue = true, bool isElementReadOnly = false)
        {
            // Read-only wins when the field says "yes" or the caller forces it; any other Readonly
            // value, including null, leads to an editable element.
            DisplayElement element = ("yes" == feld.Readonly || isElementReadOnly)
                ? CreateDisplayElement(feld)
                : CreateInputElement(feld);

            // Stays empty unless a description is found next to the user property, and it is only
            // applied to the element when non-empty.
            var displayValue = "";

            var value = feld.Initial;
            // A configured Initial value takes precedence; the logged-on user is only consulted
            // when Initial is null or empty, and only if Userref names a property.
            if (string.IsNullOrEmpty(value))
            {
                var userref = feld.Userref;
                if (!string.IsNullOrEmpty(userref))
                {
                    // An ArgumentException from the property lookup is swallowed and leaves value
                    // and displayValue as they were, so a missing user property simply means no
                    // default.
                    try
                    {
                        // Reads the property named by Userref from the logged-on user; when no
                        // session instance exists, the null-conditional chain yields null and the
                        // value stays empty.
                        value = SessionHandling.Instance?.LoggedOnUser.GetJsonProperty<Com.Sage.AllaRix.Reusable.SessionManagement.Models.User>(userref);

                        if (!string.IsNullOrEmpty(value))
                        {
                            //Beschreibung für Überstundenabbau holen (alter ist eine ID)
                            var indexOf = userref.LastIndexOf("_");

                            // The description is read under a derived name: with an underscore
                            // after the first character, the part before the last underscore is
                            // used, so "a_b" reads "a"; otherwise "_besch" is appended, so "a"
                            // reads "a_besch" and "_a" reads "_a_besch".
                            displayValue = indexOf > 0
                                ? SessionHandling.Instance?.LoggedOnUser.GetJsonProperty<Com.Sage.AllaRix.Reusable.SessionManagement.Models.User>(userref.Remove(indexOf))
                                : SessionHandling.Instance?.LoggedOnUser.GetJsonProperty<Com.Sage.AllaRix.Reusable.SessionManagement.Models.User>(userref +"_besch");

                        }
                    }
                    catch (System.ArgumentException)
                    {
                        //Hier darf keine Exception geschmissen werden beim Abfragen vom Userobjekt, wenn nicht gesetzt 
                    }
                }
            }

            // Nothing is filled in when no value was found or the caller opted out; the element
            // then keeps whatever its factory method set.
            if (string.IsNullOrEmpty(value) || !shouldSetDefaultValue) return element;
                
            // Default and current value get the same string, so the element starts out equal to
            // its default.
            element.DefaultValue = value;
            element.Value = value;

            if (!string.IsNullOrEmpty(displayValue))
            {
                // Only the shown text is replaced by the description; Value keeps the raw user
                // property.
                element.DisplayValue = displayValue;
            }

            return element;
        }

        /// <summary>
        /// Erstellt das Element je nach Konfiguration nur zur Anzeige
        /// </summary>
        /// <param name="feld">Konfiguration des Feldes</param>
        /// <returns>
        /// Eingabe-Element oder <c>Fehler</c>, falls nicht unterstützt
        /// </returns>
        private static DisplayElement CreateDisplayElement(InputfieldModel feld)
        {
            
            // Each branch builds a non-editable element: plain text for most types, and disabled
            // or read-only input controls for radio, textarea and checkbox.
            switch (feld.Type)
            {
                case "character":
                    // Without a reference the field is plain text; with one, a referenced display
                    // element is built so its value can be resolved through a picklist.
                    if (string.IsNullOrEmpty(feld.Reference))
                    {
                        return new TextDisplayElement(){ LabelText = feld.Label, Name = feld.Name, Value = "" };
                    }

                    //Anzeige eines Zeichen-Feldes mit referenzierten Daten, hier Text
                    var textDisplayElement = new ReferencedTextDisplayElement {LabelText = feld.Label, Name = feld.Name, Value = "" };

                    //Filter-Parameter
                    var reference = feld.Reference;
                    // Filter names are collected only to decide below whether the dataset route
                    // applies; unlike the typeahead path, they are not handed to the element.
                    var parameters = new List<string>();
                    if (feld?.Filter != null)
                    {
                        foreach (var filter in feld.Filter)
                        {
                            parameters.Add(filter);
                        }
                    }

                    // The dataset route needs both Data and at least one filter; Data is sent as
                    // serialized JSON together with Object and Method to time/ReferenceData,
                    // otherwise the reference name alone chooses the endpoint.
                    if (feld.Data != null && parameters.Count>0)
                    {
                        //Referenz-Daten vom DataSet
                        textDisplayElement.PickListURLParameters = new Dictionary<string, string> { { "session", SessionHandling.Instance?.LoggedOnUser?.UserSession } };
                        textDisplayElement.PickListURLParameters.Add("data", JsonConvert.SerializeObject(feld.Data));
                        textDisplayElement.PickListURLParameters.Add("object", feld.Object);
                        textDisplayElement.PickListURLParameters.Add("method", feld.Method);
                        textDisplayElement.PickListURL = "time/ReferenceData";
                    }
                    else
                    {
                        // Unlike the picker and typeahead paths, the reference is passed here
                        // without lowercasing.
                        var (item1, item2) = ComputePickListBehaviour(reference);
                        textDisplayElement.PickListURLParameters = item2;
                        textDisplayElement.PickListURL = item1;
                    }

                    return textDisplayElement;
                case "decimal":
                    return new TextDisplayElement(){ LabelText = feld.Label, Name = feld.Name, Value = "" };
                case "integer":
                    return new TextDisplayElement(){ LabelText = feld.Label, Name = feld.Name, Value = "" };
                case "date":
                    return new TextDisplayElement(){ LabelText = feld.Label, Name = feld.Name, Value = "" };
                case "time":
                    return new TextDisplayElement(){ LabelText = feld.Label, Name = feld.Name, Value = "" };
                case "radio":
                    // Radio fields are shown as a disabled single-line input rather than as a text
                    // display.
                    return new SingleLineTextInputElement{ LabelText = feld.Label, Name = feld.Name, Value = "", IsEnabled = false};
                case "select": 
                    return new TextDisplayElement(){ LabelText = feld.Label, Name = feld.Name, Value = "" };
                case "textarea":
                    return new MultiLineTextInputElement(){ LabelText = feld.Label, Name = feld.Name, Value = "", IsReadOnly = true};
                case "checkbox":
                    // A "yes/no" format means one boolean checkbox; any other format lists one
                    // disabled checkbox per entry in Values.
                    if ("yes/no" == feld.Format)
                    {
                        var singleCheckboxElement = new SingleCheckboxElement{LabelText = feld.Label};
                        singleCheckboxElement.Name = feld.Name;
                        singleCheckboxElement.IsEnabled = false;

                        return singleCheckboxElement;
                    }
                    // Passing true disables every box regardless of the field's Readonly flag.
                    var checkboxElement = CreateCheckboxElement(feld, true);
                    checkboxElement.Name = feld.Name;

                    return checkboxElement;
                case "longchar":
                    // The picture display gets no label or name from the field.
                    return new PictureDisplayElement();
                default:
                    // Unsupported types still yield an element, with a message naming the type as
                    // its value, so the form can still render.
                    return new TextDisplayElement(){ LabelText = feld.Label, Name = feld.Name, Value = "Field type " + feld.Type + " not supported yet" };
            }
        }
        
        
        /// <summary>
        /// Erstellt das Element je nach Konfiguration
        /// </summary>
        /// <param name="feld">Konfiguration des Feldes</param>
        /// <returns>
        ///  Eingabe-Element oder <c>Fehler</c>, falls nicht unterstützt
        /// </returns>
        private static DisplayElement CreateInputElement(InputfieldModel feld)
        {
            InputElement element;

            // Each supported type gets its specific input element; label, name, required flag and
            // tax are applied afterwards in one place for all of them.
            switch (feld.Type)
            {
                case "character":
                    element = CreateCharacterInputElement(feld);
                    break;
                case "decimal":
                    element = CreateDecimalInputElement(feld);
                    break;
                case "integer":
                    element = CreateIntegerInputElement(feld);
                    break;
                case "longchar":
                    element = CreatePictureInputElement(feld);
                    break;
                case "date":
                    // The date pattern passed is day, month and four-digit year separated by dots.
                    element = new DateInputElement("dd.MM.yyyy");
                    break;
                case "time":
                    element = new TimeInputElement();
                    break;
                case "radio":
                    element = CreateRadioElement(feld);
                    break;
                // Select fields share the radio implementation, a picker filled from Values.
                case "select":
                    element = CreateRadioElement(feld);
                    break;
                case "textarea":
                    element = new MultiLineTextInputElement();
                    break;
                case "checkbox":
                    // A "yes/no" format gives a single boolean checkbox; other formats give one
                    // checkbox per entry in Values, enabled unless the field is read-only.
                    element = "yes/no" == feld.Format ? new SingleCheckboxElement{LabelText = feld.Label} : CreateCheckboxElement(feld);
                    break;
                default:
                    // Unknown types return early, so they skip the label, required and tax
                    // handling below.
                    return new TextDisplayElement(){ LabelText = feld.Label, Name = feld.Name, Value = "Field type " + feld.Type + " not supported yet" };
            }
            element.LabelText = feld.Label;
            element.Name = feld.Name;

            // Only "yes" turns the flag on; any other value leaves the element's default.
            if ("yes" == feld.Required)
            {
                element.Required = true;
            }

            //MWST-Option
            //Eingabe von negativen Werten erlauben (zB. -15%)
            if (!feld.Tax.IsNullOrEmpty() && double.TryParse(feld.Tax, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.CreateSpecificCulture("de-DE"), out var tax))
            {
                // Tax is parsed with German number rules, so "-15,5" gives -15.5 with the leading
                // minus accepted; text that does not parse leaves HasTax untouched.
                element.Tax = tax;
                element.HasTax = true;
            }

            return element;
        }
        
        /// <summary>
        /// Erstellt das Element für Zeichen-Eingabe je nach Konfiguration
        /// </summary>
        /// <param name="feld">Konfiguration des Feldes</param>
        /// <returns>
        /// Eingabe-Element
        /// </returns>
        private static InputElement CreateCharacterInputElement(InputfieldModel feld) =>
            string.IsNullOrEmpty(feld.Reference) ? CreateSingleLineTextInputElement(feld) : CreateReferenceElement(feld);

        /// <summary>
        /// Erstellt das Eingabe-Element für eine Zeichen-Eingabe mit  Referenz-Dateien aus dem Backend
        /// </summary>
        /// <param name="feld">Konfiguration des Feldes</param>
        /// <returns>
        /// Eingabe-Element
        /// </returns>
        private static InputElement CreateReferenceElement(InputfieldModel feld)
        {
            InputElement inputElement;
            // A picker is used only when reference checking is on and Typeahead is not "yes";
            // every other combination gets a typeahead, which itself refuses custom values when
            // checking is on.
            if ("yes" == feld.ReferenceCheck)
            {
                //Prüfung ist an
                if ("yes" == feld.Typeahead)
                {
                    inputElement = CreateTypeAheadElement(feld);
                }
                else
                {
                    inputElement = CreatePickerElement(feld);
                }
            }
            else
            {
                //Prüfung ist aus, Feld wird als Typeahead-Element angezeigt
                inputElement = CreateTypeAheadElement(feld);
            }

            return inputElement;
        }

        /// <summary>
        /// Erstellt das Eingabe-Element für die Einzeiligen-Eingabe eines Textes
        /// </summary>
        /// <param name="feld">Konfiguration des Feldes</param>
        /// <returns>
        /// Eingabe-Element
        /// </returns>
        private static StandardRequiredBehaviorInputElement CreateSingleLineTextInputElement(InputfieldModel feld)
        {
            var singleLineTextInputElement = new SingleLineTextInputElement();

            // The first run of digits in Format becomes the maximum length, e.g. "x(30)" gives 30;
            // a format without digits leaves MaxLength unset.
            var limit = System.Text.RegularExpressions.Regex.Match(feld.Format, @"(\d+)").Groups[0].Value;
            if (int.TryParse(limit, out var max))
            {
                singleLineTextInputElement.MaxLength = max;
            }

            return singleLineTextInputElement;
        }
        
        /// <summary>
        /// Erstellt das Eingabe-Element für die Eingabe von Dezimalzahlen
        /// </summary>
        /// <param name="feld">Konfiguration des Feldes</param>
        /// <returns>
        /// <c>Eingabe-Element</c>
        /// </returns>
        private static NumericInputElement CreateDecimalInputElement(InputfieldModel feld)
        {
            var format = feld.Format;

            // -1 marks a format without a decimal comma.
            var decimalDigits = -1;
            if (format.Contains(","))
            {
                // The characters after the comma are the decimal places: for "->>9,99" the length
                // 7 minus comma index 4 minus 1 gives 2.
                decimalDigits = format.Length - format.IndexOf(",") - 1;
            }

            // IntegerDigits counts '>' and '9' placeholders and subtracts the decimal places, so
            // "->>9,99" has five placeholders and three integer digits; a leading '-' allows
            // negative numbers.
            return new NumericInputElement
            {
                IntegerDigits = format.Count<char>((char x) => x == '>' || x == '9') - decimalDigits,
                DecimalDigits = decimalDigits,
                AreNegativeNumbersAllowed = '-' == format[0]
            };
        }

        /// <summary>
        /// Erstellt das Eingabe-Element für die Eingabe von Ganzzahlen 
        /// </summary>
        /// <param name="feld">Konfiguration des Feldes</param>
        /// <returns>
        /// Eingabe-Element
        /// </returns>
        private static NumericInputElement CreateIntegerInputElement(InputfieldModel feld)
        {
            var format = feld.Format;

            // Same placeholder count as for decimals, but with no decimal places: ">>>9" gives
            // four integer digits.
            return new NumericInputElement
            {
                IntegerDigits = format.Count<char>((x) => x == '>' || x == '9'),
                DecimalDigits = 0,
                AreNegativeNumbersAllowed = '-' == format[0]
            };
        }

        /// <summary>
        /// Erstellt das Element für die Bild-Eingabe
        /// </summary>
        /// <param name="feld">Konfiguration des Feldes</param>
        /// <returns>
        /// Eingabe-Element
        /// </returns>
        private static PictureInputElement CreatePictureInputElement(InputfieldModel feld)
        {
            // Value and default come straight from the field model; GetDisplayElement may
            // overwrite both afterwards with the initial value.
            return new PictureInputElement
            {
                Name = feld.Name, Value = feld.Value, DefaultValue = feld.DefaultValue
            };
        }

        /// <summary>
        /// Erstellt ein Objekt zur Bearbeitung von Vorschlagslisten (Picklisten) je nach Benennung des Backend-Objektes
        /// </summary>
        /// <param name="reference">Name des Backend-Objektes</param>
        /// <returns>
        /// URL zum Backend-Zugriff für die Vorschlagsliste und Parameter Dictionary
        /// </returns>
        public static (string, Dictionary<string, string>) ComputePickListBehaviour(string reference)
        {
            // Every parameter set starts with the session of the logged-on user, which is null
            // when nobody is logged on.
            var parameters = new Dictionary<string, string> { { "session", SessionHandling.Instance?.LoggedOnUser?.UserSession } };
            // The tuple refers to the same dictionary, so parameters added below appear in the
            // returned value.
            var tupel = ("", parameters);
            // Checks run in order: the exact project name first, then the prefixes; anything
            // unmatched, including null, is treated as a collection name.
            if (reference == "pzprojekt")
            {
                tupel.Item1 = "expense/Projects";
            }
            else if (reference != null && reference.StartsWith("dpparam_"))
            {
                // The prefix is stripped, so "dpparam_abc" sends param "abc" to expense/Param.
                parameters.Add("param", reference.Substring("dpparam_".Length));
                tupel.Item1 = "expense/Param";
            }
            else if (reference != null && reference.StartsWith("{"))
            {
                // A reference starting with a brace is passed whole as a table definition.
                parameters.Add("tableDefinition", reference);
                tupel.Item1 = "expense/DataByTableDefinition"; //Neuer Picklist-Abruf für Tabellen-Definitionen
            }
            else if (reference != null && reference.StartsWith("sagedpw.zeit"))
            {
                // Time references are passed unchanged as a query string to the time endpoint.
                parameters.Add("nortafenQueryString", reference);
                tupel.Item1 = "time/Data"; //Zeit-Methode
            }
            else
            {
                // As the fallback, the reference itself is sent as collectionName.
                parameters.Add("collectionName", reference);
                tupel.Item1 = "expense/Data";
            }

            return tupel;
        }

        /// <summary>
        /// Erstellt das Eingabe-Element für die Anzeige der referenzierten Daten als PickerElement
        /// </summary>
        /// <param name="feld">Konfiguration des Feldes</param>
        /// <returns>
        /// Eingabe- Element
        /// </returns>
        private static PickerInputElement CreatePickerElement(InputfieldModel feld)
        {
            // Lowercasing lets mixed-case references match the lowercase names and prefixes
            // checked in ComputePickListBehaviour.
            var reference = feld.Reference.ToLower();
            var (item1, item2) = ComputePickListBehaviour(reference);

            return new PickerInputElement()
            {
                PickListURLParameters = item2,
                PickListURL = item1
            };
        }
        
        /// <summary>
        /// Erstellt das Typeahead-Element aus den konfigurierten Style-Parametern
        /// mit Vorschlaglisten aus referenzierten Daten
        /// </summary>
        /// <param name="feld">Konfiguration des Feldes</param>
        /// <returns>
        /// Eingabe- Element
        /// </returns>
        public static TypeAheadInputElement CreateTypeAheadElement(InputfieldModel feld)
        {
            var typeAheadInputElement = new TypeAheadInputElement();

            // With reference checking on, only picklist entries are accepted; otherwise the
            // element keeps its own default for custom values.
            if ("yes" == feld.ReferenceCheck)
            {
                typeAheadInputElement.CustomValuesAllowed = false;
            }

            var reference = feld.Reference.ToLower();

            var parameterNames = new List<string>();
            if (feld.Filter != null)
            {
                foreach (var name in feld.Filter)
                {
                    parameterNames.Add(name);
                }
            }

            // With Data and at least one filter, the filter names are handed over, the element is
            // marked dependent, and Data is serialized through JObject for time/ReferenceData.
            if (feld.Data != null && 0 < parameterNames.Count)
            {
                //Referenz-Daten vom DataSet
                typeAheadInputElement.PickListURLParameters = new Dictionary<string, string> { { "session", SessionHandling.Instance?.LoggedOnUser?.UserSession } };
                typeAheadInputElement.FilterNames = parameterNames;
                typeAheadInputElement.IsDependentElement = true;
                typeAheadInputElement.PickListURLParameters.Add("data", JObject.FromObject(feld.Data).ToString());
                typeAheadInputElement.PickListURLParameters.Add("object", feld.Object);
                typeAheadInputElement.PickListURLParameters.Add("method", feld.Method);
                typeAheadInputElement.PickListURL = "time/ReferenceData";
            }
            else
            {
                var (item1, item2) = ComputePickListBehaviour(reference);
                typeAheadInputElement.PickListURLParameters = item2;
                typeAheadInputElement.PickListURL = item1;
            }


            return typeAheadInputElement;
        }

        /// <summary>
        /// Erstellt das Typeahead-Element aus den konfigurierten Style-Parametern
        /// mit Vorschlaglisten aus referenzierten Daten
        /// </summary>
        /// <param name="model">Konfiguration des Feldes</param>
        /// <returns>
        /// Eingabe- Element
        /// </returns>
        public static TypeAheadInputElement CreateNumberplateElement(InputfieldModel model)
        {
            // Licence plates always come from kmbook/Licenceplates, with only the session as
            // parameter.
            var parameters = new Dictionary<string, string> { { "session", SessionHandling.Instance?.LoggedOnUser?.UserSession } };
            var value = model.Initial;
            if (string.IsNullOrEmpty(value))
            {
                var userRef = model.Userref;

                try
                {
                    // Unlike GetDisplayElement, the user property is read even when Userref is
                    // empty; a null result and an ArgumentException both become an empty default.
                    value = SessionHandling.Instance?.LoggedOnUser.GetJsonProperty<Com.Sage.AllaRix.Reusable.SessionManagement.Models.User>(userRef) ?? "";
                }
                catch (System.ArgumentException)
                {
                    value = "";
                }
            }            
            
            // Required is derived directly from the field, and the value found is set only as
            // DefaultValue, not as Value.
            return new TypeAheadInputElement
            {
                DefaultValue = value,
                LabelText = model.Label,
                Name = model.Name,
                Required = ("yes" == model.Required) ,
                PickListURLParameters = parameters,
                PickListURL = "kmbook/Licenceplates"
            };
        }

        /// <summary>
        /// Erstellt das Element für die Sammel- und Einzelauswahl
        /// </summary>
        /// <param name="feld">Konfiguration des Feldes</param>
        /// <returns>
        /// Eingabe-Element
        /// </returns>
        private static PickerInputElement CreateRadioElement(InputfieldModel feld)
        {
            var picklist = new List<PickListEntry>();
            // Each entry in Values becomes a picklist entry whose label and value are both the raw
            // text.
            foreach (var item in feld.Values)
            {
                picklist.Add(new PickListEntry { Label = item, Value = item });
            }

            if (feld.Labels != null)
            {
                //set label-attribute, if defined
                var i = 0;
                // Labels are matched by position: the first label replaces the first entry's
                // label, and so on, while the values stay unchanged.
                foreach (var label in feld.Labels)
                {
                    picklist[i].Label = label;
                    ++i;
                }

            }

            return new PickerInputElement { PickList = picklist };
        }

        /// <summary>
        /// Erstellt das Element für die Checkbox
        /// </summary>
        /// <param name="feld">Konfiguration des Feldes</param>
        /// <param name="isReadOnly">Anzeige als readonly?</param>
        /// <returns>
        /// Eingabe-Element mit zusätzlichem Flag, ob das Element readonly angezeigt werden soll
        /// </returns>
        private static CheckboxElement CreateCheckboxElement(InputfieldModel feld, bool isReadOnly = false)
        {
            var boxen = new List<Checkbox>();
            foreach (var item in feld.Values)
            {
                // All boxes start unticked; they are enabled only when neither the caller nor the
                // field's Readonly flag asks for read-only display.
                boxen.Add(new Checkbox { Text = item, Toggled = false, IsEnabled = !isReadOnly && feld.Readonly != "yes" });
            }

            return new CheckboxElement { Checkboxes = boxen, LabelText = feld.Label };
        }

    }
}
