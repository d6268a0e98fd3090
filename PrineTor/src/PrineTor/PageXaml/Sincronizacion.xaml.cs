/*
 * A synchronization page that builds its view model once, binds the page's XAML to it and takes
 * its title from localized resources.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PrineTor.ViewModel;
using PrineTor.Resx;
using PrineTor.Controls;

namespace PrineTor.PageXaml
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Sincronizacion : ContentPage
    {
        SincronizacionViewModel viewModel;
        public Sincronizacion()
        {
            InitializeComponent();
            // The same instance goes in the field and in BindingContext, so code-behind and XAML
            // bindings share one object.
            BindingContext = viewModel = new SincronizacionViewModel();
            Title = AppResources.Sincronizacion;
        }
    }
}
