using Com.Sage.AllaRix.Reusable.AppCommons;
using Com.Sage.AllaRix.Reusable.Localization;
using System.Collections.Generic;
using Xamarin.Forms;

namespace StaffApp.UIElements
{
    /// <summary>
    /// Ein <c>leeres</c> Eingabe-Element als Gruppierung für z.B. Checkboxes - Enthält einen Fehlerlabel<c> ErrorMarker</c> wenn keine Eingabe gemacht wurde
    /// </summary>
    public abstract class GroupboxInputElement : InputElement
    {
        /// <summary>
        /// Required-Marker (<c>Label</c>) - anzuzeigen, falls ein Pflichtfeld nicht ausgefüllt wurde
        /// </summary>
        protected readonly Label requiredMarker;

        /// <summary>
        /// Fehler-Marker (<c>Label</c>) - anzuzeigen, falls ein Pflichtfeld nicht ausgefüllt wurde
        /// </summary>
        protected readonly Label errorMarker;

        /// <summary>
        /// Holt ein Update der CheckBoxen aus einem Combi-String und setzt das Update in den Boxen
        /// </summary>
        /// <param name="value">Combi-String aus dem Backend- oder gesetzt fon der App durch Checkbox-Bedienung </param>
        /// <param name="boxes">Liste der Checkbox-Texte bzw- Items</param>
        /// <returns>
        /// Liste der Checkboxen</returns>
        protected List<T> ModifyCheckboxes<T>(string value, List<T> boxes)
        {
            //Split the string at the pipe symbol
            List<string> tokens = null;
            if (null != value)
            {
                // Tokens are split on '¦', the same separator ComputeValue writes.
                tokens = new List<string>(value?.Split(new[] { '¦' }));
            }

            //Copy the current boxes
            var changedBoxes = new List<T>();
            if (null != boxes)
            {
                changedBoxes.AddRange(boxes);
            }

            //Modify the toggled-Value of the boxes
            foreach (T box in changedBoxes)
            {
                if(box is Switchbox tempBox)
                    tempBox.Toggled = (null != tokens && tokens.Contains(tempBox.Text));
            }

            return changedBoxes;
        }

        /// <summary>
        /// Aktueller Combi-String gemäß der Checkboxen-Items
        /// </summary>
        /// <param name="boxes">Liste der Checkbox-Texte bzw- Items</param>
        /// <returns>
        /// Combi-String der angehakten Checkboxen
        /// </returns>
        protected string ComputeValue<T>(List<T> boxes)
        {
            string value = "";
            if (null != boxes)
            {
                foreach (T box in boxes)
                {
                    if (box is Switchbox tempBox)
                    {
                        if (tempBox.Toggled)
                            value = $"{value}{tempBox.Text}¦"; //Token concatenate                        
                    }
                }
            }

            //Remove last token
            return (value.Length > 0 ? value.Remove(value.Length-1) : "");
        }
        
        /// <summary>
        /// Zeigt Bedienhinweise an
        /// </summary>
        protected override void UpdateErrorDisplay()
        {
            if (ErrorAfterCheck)
            {
                errorMarker.Text = ErrorText;
                // The markers swap places only if the other one is present in the layout, so
                // repeated checks do not add duplicates.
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
        
        /// <summary>
        /// Standardkonstructor 
        /// </summary>
        protected GroupboxInputElement()
        {
            //UI
            requiredMarker = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                Text = Language.GetTextById(11, "Pflichtfeld"),
                TextColor = App.PrimaryText
            };

            // Hidden until the element is marked required.
            requiredMarker.IsVisible = false;

            errorMarker = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                TextColor = App.Error
            };

        }

    }
}
