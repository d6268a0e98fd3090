/*
 * Lists photo packs read through DatosBBDD.ReadPacksFotos in a list bound to Items, showing the
 * barra indicator while loading and swapping the list for the msg label when there are none.
 * Selecting a pack opens an action sheet: the detail option pushes GestorFotosDetalle for that
 * pack's IDPaquete, and the delete option calls DeleteFotosFromPack and, on success, drops the
 * entry and reloads the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.DataModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrineTor.PageXaml
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GestorFotos : ContentPage
    {
        /// <summary>
        /// Created by load on its first call and bound once as the list's ItemsSource, so later
        /// loads clear and refill this same instance.
        /// </summary>
        internal System.Collections.ObjectModel.ObservableCollection<LogoPaqueteFiltro> Items { get; set; }

        public GestorFotos()
        {
            InitializeComponent();
            Title = Resx.AppResources.GestorFotos;
            // load is async void and not awaited, so the constructor returns before any data
            // arrives.
            load();
        }

        async void Listado_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var objeto = (LogoPaqueteFiltro)e.SelectedItem;
            if (objeto == null)
                return;

            // Clearing the selection lets the same row be picked again; it raises this handler
            // once more with a null item, which the check above ignores.
            listado.SelectedItem = null;

            var buttons = new string[]
            {
                Resx.AppResources.MenuDetalle, Resx.AppResources.MenuEliminar
            };

            // Cancelar is passed as both the cancel and the destruction text, so either choice
            // matches neither branch below.
            var results = await DisplayActionSheet(Resx.AppResources.opciones, Resx.AppResources.Cancelar, Resx.AppResources.Cancelar, buttons);
            if (Resx.AppResources.MenuEliminar.Equals(results))
            {
                barra.IsRunning = true;
                barra.IsVisible = true;

                if (await TVOnlinePlatform.DataModel.DatosBBDD.DeleteFotosFromPack(objeto.IDPaquete))
                {
                    TV_Universal.Utilidades.ShowDialog(Resx.AppResources.Eliminarpackfotos1 + ": " + objeto.IDPaquete + " " + Resx.AppResources.Eliminarlista2, "");
                    // Removed at once for immediate feedback, although load below refetches the
                    // whole list from the store.
                    Items.Remove(objeto);
                    if (Items.Count() == 0)
                    {
                        listado.IsVisible = false;
                        msg.IsVisible = true;
                    }
                    else
                    {
                        listado.IsVisible = true;
                        msg.IsVisible = false;
                    }
                    load();
                }
                else
                {
                    TV_Universal.Utilidades.ShowDialog(Resx.AppResources.FalloBorrarFoto, "TV Online Univ");
                }

                barra.IsRunning = false;
                barra.IsVisible = false;
            }
            else if (Resx.AppResources.MenuDetalle.Equals(results))
            {
                App.mainNav.Navigation.PushAsync(new GestorFotosDetalle(objeto.IDPaquete));
            }

            listado.SelectedItem = null;
        }

        private async void load()
        {
            barra.IsRunning = true;
            barra.IsVisible = true;

            if (Items == null)
            {
                Items = new System.Collections.ObjectModel.ObservableCollection<LogoPaqueteFiltro>();
                listado.ItemsSource = Items;
            }

            if (Items.Count != 0)
            {
                Items.Clear();
            }

            var results = await TVOnlinePlatform.DataModel.DatosBBDD.ReadPacksFotos();
            foreach (LogoPaqueteFiltro result in results)
            {
                Items.Add(result);
            }

            if (Items.Count() == 0)
            {
                listado.IsVisible = false;
                msg.IsVisible = true;
            }
            else
            {
                listado.IsVisible = true;
                msg.IsVisible = false;
            }

            barra.IsRunning = false;
            barra.IsVisible = false;
        }
    }
}
