/*
 * Dark theme resources; App.Change assigns a new instance as Resources when the requested theme is
 * Dark.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Com.Sage.AllaRix.Reusable.AppCommons
{
    public partial class DarkThemeResourceDictionary : ResourceDictionary
    {
        public DarkThemeResourceDictionary()
        {
            InitializeComponent();
        }
    }
}
