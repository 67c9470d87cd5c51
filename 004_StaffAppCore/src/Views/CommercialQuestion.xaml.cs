/*
 * Code-behind for a commercial question form page: it builds the page and provides four event
 * handlers, each of which moves input focus to one named field.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using StaffApp.Core.ViewModels;
using StaffApp.Core.Custom;

namespace StaffApp.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommercialQuestion : ContentPage
    {
        public CommercialQuestion()
        {
            // Builds the page and assigns the named controls such as CustomerPhone, so the focus
            // handlers work only after this has run.
            InitializeComponent();
        }

        /// <summary>
        /// Focus only asks for focus, and its bool result (false if the control can't take it) is
        /// ignored.
        /// </summary>
        private void ToCustomerPhone(object sender, EventArgs e)
        {
            CustomerPhone.Focus();
        }

        private void ToCustomerEmail(object sender, EventArgs e)
        {
            CustomerEmail.Focus();
        }

        private void ToRequestedExecutionDate(object sender, EventArgs e)
        {
            RequestedExecutionDate.Focus();
        }

        private void ToTaskDescription(object sender, EventArgs e)
        {
            TaskDescription.Focus();
        }
    }
}
