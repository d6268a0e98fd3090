/*
 * Shows the playlists in the view model's Rutas collection, reloads them when the host calls
 * OnLoad, and sends toolbar, button and context-menu events to the view model, an edit page or the
 * database.
 */
using System;
using PrineTor.MusicUniv.Models;
using PrineTor.MusicUniv.Native;
using PrineTor.MusicUniv.Services;
using PrineTor.MusicUniv.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrineTor.MusicUniv.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListasReproduccion : ContentView, NewContentView
    {
        ListasViewModel viewModel;

        public ListasReproduccion()
        {
            InitializeComponent();

            BindingContext = viewModel = new ListasViewModel();
            // ItemsSource holds this collection object itself, so loadRutas has to refill that
            // same collection rather than replace it for the list to update.
            ItemsListView.ItemsSource = viewModel.Rutas;
        }

        public void OnLoad()
        {
            // Not awaited, so OnLoad returns before the reload finishes.
            viewModel.loadRutas();
        }

        public void OnUnLoad()
        {
        }

        void ToolbarItem_Activated(object sender, EventArgs e)
        {
            // Each tap flips WillAdd, so successive taps turn the add mode on and off.
            viewModel.WillAdd = !viewModel.WillAdd;
        }

        void Button_Clicked(object sender, EventArgs e)
        {
            try
            {
                viewModel.nuevaLista();
            }
            catch (Exception)
            {
            }
        }

        private void MenuItem_Clicked(object sender, EventArgs e)
        {
            var menuItem = sender as MenuItem;
            if (menuItem == null)
                return;

            App.mainNav.Navigation.PushAsync(new EditarListaReproduccion(menuItem.CommandParameter as Lista));
        }

        private async void MenuItem_Clicked_1(object sender, EventArgs e)
        {
            var menuItem = sender as MenuItem;
            if (menuItem == null)
                return;
            await BBDD.Instance.RemoveListaReproduccion(menuItem.CommandParameter as Lista);
            // Reloading only after the removal completes keeps the deleted playlist from
            // reappearing in the list.
            await viewModel.loadRutas();
        }
    }
}
