/*
 * Carousel page whose handler moves the carousel one page forward from the page currently shown.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Intro : CarouselPage
    {
        private int _activeSlide;
        public Intro()
        {
            InitializeComponent();
        }
        
        private void NextCarousel(object sender, EventArgs e)
        {
            // The index is re-read from CurrentPage on each call, so swipes count too; at index 1,
            // index 2 is selected.
            _activeSlide = Children.IndexOf(CurrentPage);
            _activeSlide++;            
            SelectedItem = Children.ElementAt(_activeSlide);
        }        
    }
}
