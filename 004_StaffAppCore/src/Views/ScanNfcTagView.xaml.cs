/*
 * Code-behind that loads the page's compiled XAML layout for NFC tag scanning.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanNfcTagView
    {
        public ScanNfcTagView()
        {
            InitializeComponent();
        }
    }
}
