using Com.Sage.AllaRix.Reusable.Localization;
using StaffApp.Models;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace StaffApp.UIElements
{
    /// <summary>
    /// Ein <c>leeres</c> Eingabe-Element mit einem rudimentären Label
    /// </summary>
    public abstract class InputElement : DisplayElement
    {
        /// <summary>
        /// <c>true</c>, falls ein "Pflichtfeld" vorliegt. Ansonsten <c>false</c> (Standard)
        /// </summary>
        public virtual bool Required { get; set; } = false;

        /// <summary>
        /// <c>true</c>, falls die letzte Prüfung fehlerhaft war. Ansonsten <c>false</c>
        /// </summary>
        public virtual bool ErrorAfterCheck { get; protected set; } = false;

        /// <summary>
        /// Aktion, welche nach einem Update ausgeführt wird
        /// </summary>
        public Action OnChangedAction { get; set; } = null;
        
        /// <summary>
        /// Überprüfungsmethode, die auf das Element anzuwenden ist
        /// </summary>
        public Func<InputElement, bool> CheckFunction { get; set; } = (element) => !element.Required || !element.IsEmpty;

        /// <summary>
        /// Text im Fehlerfall
        /// </summary>
        public string ErrorText { get; set; } = Language.GetTextById(29, "Pflichtfeld nicht ausgefüllt");

        /// <summary>
        /// Alter Wert des Elements
        /// </summary>
        public virtual string OldValue { get; set; } = null;
        
        /// <summary>
        /// Führt eine Prüfung nach eigens definierter Logik durch und färbt die Darstellung ggf. um (zur Anzeige fehlerhafter Eingaben)
        /// </summary>
        /// <returns>
        /// <c>true</c>, falls die Prüfung erfolgreich verlaufen ist. Ansonsten <c>false</c>
        /// </returns>
        public virtual bool Check()
        {
            // Without a CheckFunction the element always passes; otherwise the result is inverted
            // into the error flag.
            ErrorAfterCheck = (null != CheckFunction && !CheckFunction(this));
            // The display is updated on every check so a passing check clears an earlier error.
            UpdateErrorDisplay();
            return !ErrorAfterCheck;
        }
        
        /// <summary>
        /// Blendet Fehlermeldung ein 
        /// </summary>
        protected abstract void UpdateErrorDisplay();

        /// <summary>
        /// Prüft, ob die Eingaben dieses Inputs gleich mit denen eines anderen sind
        /// </summary>
        /// <param name="obj">anderer Input als Vergleich</param>
        /// <returns>
        /// <c>true</c>, falls die gleich sind. Ansonsten <c>false</c>
        /// </returns>
        public override bool Equals(object obj)
        {
            InputElement other = obj as InputElement;
            // Equality compares configuration (default, label, name, required), not the current
            // value, and requires the exact same runtime type.
            return null != other
                   && GetType() == obj.GetType()
                   && DefaultValue == other.DefaultValue && LabelText == other.LabelText && Name == other.Name && Required == other.Required;
        }

        /// <summary>
        /// Liefert einen Hashcode des Objektes
        /// </summary>
        /// <returns>
        /// Integer-Wert, der den Hashcode darstellt.
        /// </returns>
        public override int GetHashCode()
        {
            // Equal elements share LabelText and Name, so hashes stay consistent with Equals. Either
            // may still be unset, as while XAML registers a named element.
            return (LabelText?.GetHashCode() ?? 0) * (Name?.GetHashCode() ?? 0);
        }

        /// <summary>
        /// Überprüft, ob der Eingabewert leer ist
        /// </summary>
        public virtual bool IsEmpty => string.IsNullOrEmpty(Value);

        //Intentionally empty. Should be treated as abstract.
        protected InputElement()
        {

        }

        /// <inheritdoc />
        public override Dictionary<string, string> GetParametersToMatch()
        {
            var parameters = base.GetParametersToMatch();
            // Required is added on top of the base parameters used for matching.
            parameters.Add("Required", Required.ToString());
            return parameters;
        }

        /// <inheritdoc />
        public override DisplayfieldModel Model
        {
            get
            {
                var model = base.Model;
                model.Required = Required;

                return model;
            }
        }
    }
}
