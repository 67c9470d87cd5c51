// Stand-in for Telerik's CalendarCellStyle (not served by NuGet here): how a cell is drawn.
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input.Calendar
{
    public class CalendarCellStyle
    {
        public Color BackgroundColor { get; set; } = Color.Default;

        public Color BorderColor { get; set; } = Color.Default;

        public Thickness BorderThickness { get; set; }

        public FontAttributes FontAttributes { get; set; }

        public double FontSize { get; set; }

        public Thickness Padding { get; set; }

        public Color TextColor { get; set; } = Color.Default;

        public TextAlignment HorizontalTextAlignment { get; set; }

        public TextAlignment VerticalTextAlignment { get; set; }
    }
}
