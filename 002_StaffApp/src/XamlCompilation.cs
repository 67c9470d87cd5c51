using Xamarin.Forms.Xaml;

// Every page and view of the app is compiled from its XAML at build time.
[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
