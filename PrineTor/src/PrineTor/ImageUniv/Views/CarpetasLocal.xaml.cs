/*
 * A page for picking a local folder: each time it appears it waits for the view model to load
 * storage, then binds the list to the view model's Rutas. Selecting an item hands it to the view
 * model to move into that folder. The select button saves the folder, sets the image core's
 * Sincronizar flag and pops the page, while cancel only pops it.
 */
using FFImageLoading.Forms;
using System;
using PrineTor.ImageUniv.Services;
using PrineTor.ImageUniv.ViewModel;
using PrineTor.MusicUniv.Services;
using PrineTor.Resx;
using Xamarin.DataModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrineTor.ImageUniv.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CarpetasLocal : ContentPage
    {
        ViewModelCarpetasLocal viewmodel;
        public CarpetasLocal()
        {
            InitializeComponent();
            BindingContext = viewmodel = new ViewModelCarpetasLocal();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Binding comes after the load, so the list gets the loaded Rutas.
            await viewmodel.loadStorage();
            ll.ItemsSource = viewmodel.Rutas;
        }

        void ListView_ItemSelected(System.Object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
            ArchivosLocales item = e.SelectedItem as ArchivosLocales;
            viewmodel.loadCarpetaLocalNext(item);
        }
        private async void Selec(object sender, EventArgs e)
        {
            await viewmodel.guardarCarpeta();
            CoreImage.Instance.Sincronizar = true;

            Navigation.PopAsync();
        }
        private void Cancelar(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }
    }
}
