/*
 * A Xamarin.Forms page that shows OneDrive and local folder lists from one view model, calls load
 * each time it appears, deletes a folder through the view model when its item is tapped, and
 * pushes the CarpetasOnedrive or CarpetasLocal page from two buttons.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PrineTor.ImageUniv.ViewModel;
using PrineTor.MusicUniv.Models;

namespace PrineTor.ImageUniv.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfiguracionImage : ContentPage
    {
        ViewModelConfiguracionImage viewmodel;
        public ConfiguracionImage()
        {
            InitializeComponent();

            BindingContext = viewmodel = new ViewModelConfiguracionImage();

            ll.ItemsSource = viewmodel.RutasOneDrive;
            // The lists are assigned once here; OnAppearing only calls load and does not reassign
            // them.
            llocal.ItemsSource = viewmodel.Rutas;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // This also runs when returning from either pushed folder page.
            viewmodel.load();
        }

        async void borrarOneDrive(System.Object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            var t = e.Item as CarpetasOneDrive;

            // A tapped item of another type, or null, is ignored.
            if (t == null)
                return;

            await viewmodel.BorrarCarpetaOneDrive(t);
        }

        void Button_Clicked(System.Object sender, System.EventArgs e)
        {
            // PushAsync is not awaited, so the handler returns before navigation completes.
            Navigation.PushAsync(new CarpetasOnedrive());
        }

        void Button_ClickedLocal(System.Object sender, System.EventArgs e)
        {
            Navigation.PushAsync(new CarpetasLocal());
        }

        async void borrarLocal(System.Object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            var t = e.Item as Carpetas;

            if (t == null)
                return;

            await viewmodel.BorrarCarpeta(t);
        }
    }
}
