/*
 * Page for browsing OneDrive folders and picking one, backed by a ViewModelOneDrive that serves as
 * binding context. The root listing loads each time the page appears, tapping an item loads that
 * item's contents, and confirming saves the folder before closing the page.
 */
using System;

using PrineTor.MusicUniv.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.Graph.Models;

namespace PrineTor.MusicUniv.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CarpetasOnedrive : ContentPage
	{
        ViewModelOneDrive viewmodel;
        public CarpetasOnedrive ()
		{
            InitializeComponent();
            BindingContext = viewmodel = new ViewModelOneDrive();
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            await viewmodel.loadOneDrive();
            // Set after the await so the list receives the already loaded Rutas.
            ll.ItemsSource = viewmodel.Rutas;
        }

        void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {//aqui se carga las pelis del driveItem seleccionado
            // Becomes null when the selection is not a DriveItem.
            var itemSelected = e.SelectedItem as DriveItem;
            viewmodel.loadOneDriveNext(itemSelected);
        }
        private async void Selec(object sender, EventArgs e)
        {
            await viewmodel.guardarCarpeta();
            // Runs only after guardarCarpeta completes.
            Navigation.PopAsync();
        }
        private void Cancelar(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }
    }
}
