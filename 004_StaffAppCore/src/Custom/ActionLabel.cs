using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace StaffApp.Core.Custom
{
    /// <summary>
    /// A label that opens its Action, a link such as "tel:..." or "mailto:...", when tapped. Without an
    /// Action a tap does nothing.
    /// </summary>
    public class ActionLabel : Label
    {
        public static readonly BindableProperty ActionProperty = BindableProperty.Create(nameof(Action), typeof(string), typeof(ActionLabel));

        public ActionLabel()
        {
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(Open) });
        }

        public string Action
        {
            get => (string)GetValue(ActionProperty);
            set => SetValue(ActionProperty, value);
        }

        private async void Open()
        {
            if (Uri.TryCreate(Action, UriKind.Absolute, out var uri))
            {
                await Launcher.OpenAsync(uri);
            }
        }
    }
}
