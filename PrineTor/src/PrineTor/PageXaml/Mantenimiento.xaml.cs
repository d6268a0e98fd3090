/*
 * Builds a Xamarin.Forms page that binds to a new MantenimientoViewModel and takes its title from
 * the localized resource strings.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PrineTor.ViewModel;

namespace PrineTor.PageXaml
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Mantenimiento : ContentPage
    {
        private MantenimientoViewModel viewModel;

        public Mantenimiento()
        {
            InitializeComponent();
            // The field keeps its own reference to the same view model that the XAML bindings use.
            BindingContext = viewModel = new MantenimientoViewModel();

            Title = Resx.AppResources.Mantenimiento;
        }
        
    }
}
