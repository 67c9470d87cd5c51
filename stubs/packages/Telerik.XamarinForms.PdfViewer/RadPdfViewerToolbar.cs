// Stand-in for Telerik.XamarinForms.PdfViewer.RadPdfViewerToolbar (not served by NuGet here): a row of its items.
using System.Collections.Generic;
using Xamarin.Forms;

namespace Telerik.XamarinForms.PdfViewer
{
    [ContentProperty(nameof(Items))]
    public class RadPdfViewerToolbar : ContentView
    {
        public static readonly BindableProperty PdfViewerProperty = BindableProperty.Create(nameof(PdfViewer), typeof(RadPdfViewer), typeof(RadPdfViewerToolbar));

        private readonly StackLayout row = new StackLayout { Orientation = StackOrientation.Horizontal };

        public RadPdfViewerToolbar()
        {
            Content = row;
        }

        public RadPdfViewer PdfViewer
        {
            get => (RadPdfViewer)GetValue(PdfViewerProperty);
            set => SetValue(PdfViewerProperty, value);
        }

        public IList<View> Items => row.Children;
    }

    /// <summary>A toolbar button; the zoom items change the viewer's zoom level.</summary>
    public abstract class PdfViewerToolbarItem : Button
    {
        /// <summary>
        /// Every item here only multiplies ZoomLevel, and the factor defaults to 1. So in this stub
        /// the page, page-number, fit-to-width and layout items change nothing when tapped, unlike
        /// Telerik's, which navigate, fit and switch layout.
        /// </summary>
        protected PdfViewerToolbarItem(string text, double zoomFactor = 1)
        {
            Text = text;
            Clicked += (sender, args) =>
            {
                if ((Parent?.Parent as RadPdfViewerToolbar)?.PdfViewer is RadPdfViewer viewer)
                {
                    viewer.ZoomLevel *= zoomFactor;
                }
            };
        }
    }

    public class ZoomInToolbarItem : PdfViewerToolbarItem
    {
        public ZoomInToolbarItem() : base("+", 1.25) { }
    }

    public class ZoomOutToolbarItem : PdfViewerToolbarItem
    {
        public ZoomOutToolbarItem() : base("-", 0.8) { }
    }

    public class NavigateToNextPageToolbarItem : PdfViewerToolbarItem
    {
        public NavigateToNextPageToolbarItem() : base(">") { }
    }

    public class NavigateToPreviousPageToolbarItem : PdfViewerToolbarItem
    {
        public NavigateToPreviousPageToolbarItem() : base("<") { }
    }

    public class NavigateToPageToolbarItem : PdfViewerToolbarItem
    {
        public NavigateToPageToolbarItem() : base("#") { }
    }

    public class FitToWidthToolbarItem : PdfViewerToolbarItem
    {
        public FitToWidthToolbarItem() : base("<->") { }
    }

    public class ToggleLayoutModeToolbarItem : PdfViewerToolbarItem
    {
        public ToggleLayoutModeToolbarItem() : base("[]") { }
    }
}
