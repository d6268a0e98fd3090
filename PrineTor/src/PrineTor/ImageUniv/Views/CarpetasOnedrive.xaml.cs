/*
 * Lets the user browse OneDrive items and pick a folder: appearing loads a listing into the list,
 * selecting an item passes it to the view model, and confirming saves the folder, flags sync and
 * closes the page.
 */
using Microsoft.Graph.Models;
using System;
using PrineTor.ImageUniv.Services;
using PrineTor.ImageUniv.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrineTor.ImageUniv.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CarpetasOnedrive : ContentPage
    {
        ViewModelOneDrive viewmodel;

        public CarpetasOnedrive()
        {
            InitializeComponent();
            BindingContext = viewmodel = new ViewModelOneDrive();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Runs on each appearance, and the list is bound only after loading finishes.
            await viewmodel.loadOneDrive();
            ll.ItemsSource = viewmodel.Rutas;
        }

        void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // A selection that is not a DriveItem is passed on as null.
            DriveItem item = e.SelectedItem as DriveItem;
            viewmodel.loadOneDriveNext(item);
        }

        private async void Selec(object sender, EventArgs e)
        {
            await viewmodel.guardarCarpeta();
            // Set only after the save has completed.
            CoreImage.Instance.Sincronizar = true;
            Navigation.PopAsync();            
        }

        private void Cancelar(object sender, EventArgs e)
        {            
                Navigation.PopAsync();
        }
    }
}
