/*
 * Shows two lists of folder entries, one local and one OneDrive, backed by a view model. The
 * constructor binds each list to a view model collection, and every appearance calls the view
 * model's load methods. Tapping a row passes that item to the matching view model delete method,
 * and two buttons push the folder-selection pages.
 */
using System;
using PrineTor.MusicUniv.Models;
using PrineTor.MusicUniv.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrineTor.MusicUniv.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfiguracionMusic : ContentPage
    {
        ViewModelConfiguracion viewmodel;
        public ConfiguracionMusic()
        {
            InitializeComponent();
            viewmodel = new ViewModelConfiguracion();
            BindingContext = viewmodel;
            // The lists keep these collection instances, so later loads only show up if they
            // change these same objects.
            ll.ItemsSource = viewmodel.RutasOneDrive;
            llocal.ItemsSource = viewmodel.Rutas;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // This runs again when a pushed folder page is popped.
            viewmodel.loadRutas();
            viewmodel.loadOneDrive();
        }

        async void borrarOneDrive(object sender, ItemTappedEventArgs e)
        {
            CarpetasOneDrive ruta;
            // A tapped item of any other type leaves `ruta` null and is ignored.
            ruta = e.Item as CarpetasOneDrive;
            if (ruta == null)
                return;

            await viewmodel.BorrarCarpetaOneDrive(ruta);

        }
        private void Button_Clicked(object sender, EventArgs e)
        {
            // The push is not awaited, so the handler returns at once.
            Navigation.PushAsync(new CarpetasOnedrive());
        }
        private void Button_ClickedLocal(object sender, EventArgs e)
        {
            Navigation.PushAsync(new CarpetasLocal());
        }

        async void borrarLocal(object sender, ItemTappedEventArgs e)
        {
            Carpetas ruta;
            ruta = e.Item as Carpetas;
            if (ruta == null)
                return;

            await viewmodel.BorrarCarpeta(ruta);

        }

    }
}
