/*
 * Shows a song list bound to its own view model, fills it on the first OnLoad while setting
 * CoreMusic.Instance.Sincronizar, and passes the song on a context menu item to OpenMenu.
 */
using System;
using PrineTor.MusicUniv.Models;
using PrineTor.MusicUniv.ViewModels;
using PrineTor.MusicUniv.Services;
using Xamarin.Forms;
using PrineTor.MusicUniv.Native;

namespace PrineTor.MusicUniv.Views
{
    public partial class MiMusica : ContentView, NewContentView
    {
        MiMusicaVievModel viewModel;

        public MiMusica()
        {
            InitializeComponent();

            BindingContext = viewModel = new MiMusicaVievModel();
        }

        public void OnLoad()
        {
            // Loading only when the list is empty stops repeated OnLoad calls from reloading it.
            if (viewModel.Items.Count == 0)
            {
                CoreMusic.Instance.Sincronizar = true;
                viewModel.load();
            }
        }

        public void OnUnLoad()
        {
            
        }

        async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
          
        }

        void MenuItem_Clicked(object sender, EventArgs e)
        {
            try
            {
                // If sender is not a MenuItem, the exception is caught and OpenMenu is skipped; a
                // parameter that is not a Cancion reaches OpenMenu as null.
                Cancion cancion = (sender as MenuItem).CommandParameter as Cancion;
                viewModel.OpenMenu (cancion);
            }
            catch (Exception)
            {
            }
        }
    }
}
