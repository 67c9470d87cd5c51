using System;
using StaffApp.Models;
using Xamarin.Forms;

namespace StaffApp.UIElements
{
	/// <summary>
	/// Base for all fields; identity is the Name, used by Matches and GetHashCode alike.
	/// </summary>
	public abstract class DisplayElement : ContentView
	{
        protected readonly StackLayout elementLayout = new StackLayout();
        /// <summary>
        /// The element's controls stand in elementLayout, which is its content.
        /// </summary>
        protected DisplayElement()
        {
            Content = elementLayout;
        }

		public bool HasTax;
        public double Tax;

        // Value which is send back to NORTAFEN
        public abstract string Value { get; set; }
        // Value which is display in the UI
        public virtual string DisplayValue { get; set; }
        public abstract string LabelText { get; set; }
        public string DefaultValue { get; set; }
		public string Name { get; set; }
        public bool Hidden { get; set; }

        public virtual System.Collections.Generic.Dictionary<string, string> GetParametersToMatch()
        {
            return new System.Collections.Generic.Dictionary<string, string>
            {
                { "Type", GetType().ToString() },
                { "DefaultValue", DefaultValue },
                { "LabelText", LabelText },
                { "Name", Name }
            };
        }

        public bool Matches(DisplayfieldModel model) => Name == model.Name;
        /// <summary>
        /// Name may still be unset, as on the picture display element or while XAML registers a
        /// named element.
        /// </summary>
        public override int GetHashCode() => Name?.GetHashCode() ?? 0;

        /// <summary>
        /// Builds a new snapshot on every access, reading Value and DisplayValue at that moment.
        /// </summary>
        public virtual DisplayfieldModel Model => new DisplayfieldModel
        {
            Type = GetType().ToString(),
            Name = Name,
            DefaultValue = DefaultValue,
            Value = Value,
            DisplayValue = DisplayValue,
            LabelText = LabelText
        };
    }
}
