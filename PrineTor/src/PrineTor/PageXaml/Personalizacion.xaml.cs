/*
 * Builds a Xamarin.Forms page from its compiled XAML, binds it to a new PersonalizacionViewModel
 * and titles it from the app's resource strings.
 */
using PrineTor.Controls;
using PrineTor.Resx;
using PrineTor.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrineTor.PageXaml
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Personalizacion : ContentPage
    {
        private PersonalizacionViewModel viewModel;
        public Personalizacion()
        {
            InitializeComponent();
            
            // The same instance goes to the field and to BindingContext, so code-behind and the
            // XAML bindings share one view model.
            BindingContext = viewModel = new PersonalizacionViewModel();
            Title = AppResources.personalizacion;
        }
    }
}
