/*
 * Code-behind for a Xamarin.Forms page whose layout is compiled from its XAML markup.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExtraTask_NewCustomer : ContentPage
    {
        public ExtraTask_NewCustomer()
        {
            // Named controls from the XAML exist only after this call.
            InitializeComponent();
        }

        private void CustomerTypes_SelectedIndexChanged(object sender, EventArgs e) { }
    }
}
