/*
 * Builds a XAML-compiled Xamarin.Forms page, bound to a new viewModelAyuda, with a localized
 * title.
 */
using Microsoft.AppCenter.Analytics;
using PrineTor.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrineTor.PageXaml

{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Ayuda : ContentPage
    {
        public Ayuda()
        {
            InitializeComponent();
            // Each page instance gets its own view model.
            BindingContext = new viewModelAyuda();
            Title = Resx.AppResources.Tutorial;
        }
    }
}
