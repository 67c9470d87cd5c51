/*
 * Xamarin.Forms page whose layout is defined in XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Views.Questions.Base
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class QuestionsContainer : ContentPage { 
        
    
        public QuestionsContainer ()
        {
            // Loads the XAML layout; named elements stay null until this runs.
            InitializeComponent ();
        }
    }
}
