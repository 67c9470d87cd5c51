/*
 * Shows a PDF file in a Telerik viewer and, through IsLoading, places a shared loading overlay
 * over the page's absolute layout or takes it away.
 */
using Telerik.XamarinForms.PdfViewer;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Com.Sage.AllaRix.Reusable.XamarinExtentions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InternalViewerPage : ContentPage, System.ComponentModel.INotifyPropertyChanged
    {
        private bool isLoading = false;

        /// <summary>
        /// One overlay with empty text is made per page and reused for every show and hide.
        /// </summary>
        private readonly LoadingOverlay loadingOverlay = new LoadingOverlay("");

        public InternalViewerPage(string pdfFileNameandPath)
        {
            InitializeComponent();

            pdfViewer.Source = pdfFileNameandPath;
        }

	    public bool IsLoading
        {
			set
			{
				// Repeated sets of the same value do nothing, so the overlay is never added twice.
				if (value != isLoading)
				{
					if (value)
					{
						Device.BeginInvokeOnMainThread(() =>
						{
							absoluteLayout.Children.Add(loadingOverlay);
						});
					}
					else
					{
						Device.BeginInvokeOnMainThread(() =>
						{
							absoluteLayout.Children.Remove(loadingOverlay);
						});
					}
					// The flag changes at once, while the add or remove is only queued on the main
					// thread.
					isLoading = value;
				}
			}
        }
    }
}
