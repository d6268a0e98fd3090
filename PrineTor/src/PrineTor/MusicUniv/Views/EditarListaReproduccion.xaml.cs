/*
 * Shows one playlist's songs: the constructor binds a view model built from the list, each
 * appearance reloads its items, and a context menu action hands its song entry to the view model.
 */
using System;

namespace PrineTor.MusicUniv.Views
{
    using PrineTor.MusicUniv.Models;
    using PrineTor.MusicUniv.ViewModels;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditarListaReproduccion : ContentPage
    {
        private EditarListaReproduccionViewModel viewModel;

        public EditarListaReproduccion(Lista ll)
        {
            this.InitializeComponent();

            this.BindingContext = this.viewModel = new EditarListaReproduccionViewModel(ll);
            this.ItemsListView.ItemsSource = this.viewModel.Items;
            this.Title = ll.NombreLista;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, so items refresh whenever the page is shown again.
            this.viewModel.loadItems();
        }

        private async void MenuItem_Clicked(object sender, EventArgs e)
        {
            MenuItem selectedItem = sender as MenuItem;
            if (selectedItem == null)
            {
                return;
            }
            // A CommandParameter of any other type reaches BTgo as null.
            this.viewModel.BTgo(selectedItem.CommandParameter as CancionesListaReproduccion);
        }
    }
}
