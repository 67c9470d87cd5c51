/*
 * A content page with no logic of its own; its constructor only loads the layout defined in XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Com.Sage.AllaRix.Reusable.XamarinExtentions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BlankPage : ContentPage
    {
        public BlankPage()
        {
            InitializeComponent();
        }
    }
}
