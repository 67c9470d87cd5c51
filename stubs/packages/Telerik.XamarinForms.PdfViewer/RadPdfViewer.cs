// Stand-in for Telerik.XamarinForms.PdfViewer.RadPdfViewer (not served by NuGet here).
// It has no renderer: it loads the file it is given and keeps its bytes and zoom level.
using System.IO;
using Xamarin.Forms;

namespace Telerik.XamarinForms.PdfViewer
{
    public class RadPdfViewer : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(string), typeof(RadPdfViewer), null,
            propertyChanged: (bindable, oldValue, newValue) => ((RadPdfViewer)bindable).Document = newValue is string path && File.Exists(path) ? File.ReadAllBytes(path) : null);

        public string Source
        {
            get => (string)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        /// <summary>The loaded document, or null when the source is no readable file.</summary>
        public byte[] Document { get; private set; }

        public double ZoomLevel { get; set; } = 1;
    }
}
