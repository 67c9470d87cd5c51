/*
 * Code-behind for a XAML resource dictionary; the constructor loads its entries through
 * InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Com.Sage.AllaRix.Reusable.AppCommons
{
    public partial class CommonResourceDictionary : ResourceDictionary
    {
        public CommonResourceDictionary()
        {
            InitializeComponent();
        }
    }
}
