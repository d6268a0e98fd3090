/*
 * Lists the songs queued in the shared CoreMusic download queue and lets the user tap a pending
 * song and confirm to remove it from that queue.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using PrineTor.MusicUniv.Models;
using PrineTor.MusicUniv.Services;
using PrineTor.Resx;

namespace PrineTor.MusicUniv.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Descargas : ContentPage
	{
        public Descargas ()
		{
			InitializeComponent ();

            load();
		}

        private void load()
        {
            this.lista.ItemsSource = CoreMusic.Instance.listaCancionesDescargar;
        }

        private async void ItemsListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (this.lista.SelectedItem != null)
            {
                DescargarArchivo arc = (this.lista.SelectedItem as DescargarArchivo);
                // Clearing the selection right away lets the same row be tapped again; the
                // null-selection event this raises stops at the check above.
                this.lista.SelectedItem = null;
                // Only songs whose status is still pending can be removed; tapping any other song
                // does nothing.
                if (!arc.Status.Equals(AppResources.MusicPending)) return;
                var ans = await Application.Current.MainPage.DisplayActionSheet(AppResources.MusicDescargas, AppResources.no, AppResources.si);
                if (AppResources.si.Equals(ans))
                {
                    try
                    {
                        // The status is checked again because it may have changed while the action
                        // sheet was awaited.
                        if (!arc.Status.Equals(AppResources.MusicPending)) return;
                        CoreMusic.Instance.listaCancionesDescargar.Remove(arc);
                    }
                    catch (Exception) { }
                }
            }
        }

        public void OnLoad()
        {
            // Rebinds the list to whatever collection the shared instance holds now.
            this.load();
        }

        public void OnUnLoad()
        {
        }
    }
}
