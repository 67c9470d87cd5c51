using Com.Sage.AllaRix.Reusable.AppCommons;
using Com.Sage.AllaRix.Reusable.Localization;
using StaffApp.Models;
using System.Collections.Generic;
using Xamarin.Forms;

namespace StaffApp.UIElements
{
    /// <summary>
    /// Base for inputs whose choices come from a pick list loaded by URL or given directly.
    /// </summary>
    public abstract class InputFromPicklistElement : InputElement
    {
        /// <summary>
        /// Der interne Wert fuer die Eingabe - kann ungleich <c>Value</c> sein!
        /// </summary>
        protected string valueInternal;

        /// <summary>
        /// Der Handler für die Vorschlags- (Pick-) Liste
        /// </summary>
        public PickListUrlHandler PickListUrlHandler;

        /// <summary>
        /// Label
        /// </summary>
        protected readonly Label label;

        /// <summary>
        /// Required-Marker (<c>Label</c>) - anzuzeigen, falls ein Pflichtfeld nicht ausgefüllt wurde
        /// </summary>
        protected readonly Label requiredMarker;

        /// <summary>
        /// Fehler-Marker (<c>Label</c>) - anzuzeigen, falls ein Pflichtfeld nicht ausgefüllt wurde
        /// </summary>
        protected readonly Label errorMarker;

        /// <summary>
        /// URL-Endung zum Hohlen der Vorschlags- (Pick-) Liste 
        /// </summary>
        public abstract string PickListURL { get; set; }

        /// <summary>
        /// URL-Parameter zum Hohlen der Vorschlags- (Pick-) Liste als Key-Value-Paare
        /// </summary>
        public abstract Dictionary<string, string> PickListURLParameters { get; set; }

        /// <summary>
        /// Liste der Werte der Vorschlagsliste
        /// </summary>
        public virtual List<PickListEntry> PickList { get; set; }

        /// <summary>
        /// <c>true</c>, falls ein Pflichtfeld vorliegt. Ansonsten <c>false</c> (Standard)
        /// </summary>
        public override bool Required
        {
            // Required is stored in the marker's visibility, so setting it shows or hides the
            // marker immediately.
            get { return requiredMarker.IsVisible; }
            set { requiredMarker.IsVisible = value; }
        }

        /// <inheritdoc />
        protected override void UpdateErrorDisplay()
        {
            if (ErrorAfterCheck)
            {
                errorMarker.Text = ErrorText;
                if (elementLayout.Children.Remove(requiredMarker))
                {
                    elementLayout.Children.Add(errorMarker);
                }
            }
            else
            {
                if (elementLayout.Children.Remove(errorMarker))
                {
                    elementLayout.Children.Add(requiredMarker);
                }
            }
        }

        /// <inheritdoc />
        public override Dictionary<string, string> GetParametersToMatch()
        {
            var parameters = base.GetParametersToMatch();
            if (null != PickListURL)
            {
                parameters.Add("PicklistURL", PickListURL);
            }
            if (null != PickListURLParameters)
            {
                var name = "";
                foreach (var parameter in PickListURLParameters.Keys)
                {
                    // The session is left out so matching does not depend on who is signed in.
                    if ("session" != parameter)
                    {
                        // Parameters are joined as "&key=value"; the leading '&' is cut below,
                        // e.g. "param=abc&x=1".
                        name = $"{name}&{parameter}={PickListURLParameters[parameter]}";
                    }
                }
                // Added only if at least one non-session parameter exists.
                if (name.Length > 1)
                {
                    parameters.Add("PicklistURLParameters", name.Substring(1));
                }
            }

            return parameters;
        }

        /// <inheritdoc />
        public override DisplayfieldModel Model
        {
            get
            {
                var model = base.Model;
                model.PicklistUrl = PickListURL;

                return model;
            }
        }
        /// <inheritdoc />
        protected InputFromPicklistElement()
        {
            PickListUrlHandler = new PickListUrlHandler();

            //UI
            label = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };
            requiredMarker = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                Text = Language.GetTextById(11, "Pflichtfeld"),
                TextColor = App.PrimaryText
            };
            // Hidden until Required is set to true.
            requiredMarker.IsVisible = false;

            errorMarker = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                TextColor = App.Error
            };
        }
    }
}
