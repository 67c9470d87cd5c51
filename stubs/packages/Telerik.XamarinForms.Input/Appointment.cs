// Stand-in for Telerik's calendar Appointment (not served by NuGet here): a coloured marker over a span of days.
using System;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
    public class Appointment
    {
        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public Color Color { get; set; }

        public bool IsAllDay { get; set; }
    }
}
