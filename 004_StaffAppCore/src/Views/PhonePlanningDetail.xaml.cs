/*
 * Xamarin.Forms page whose constructor only builds its markup-declared controls; it adds no
 * members.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhonePlanningDetail : ContentPage, System.ComponentModel.INotifyPropertyChanged
    {
        public PhonePlanningDetail()
        {
            // Controls named in the markup stay null until this call runs.
            InitializeComponent();
        }
    }
}
