/*
 * Lists the photos stored for one pack and lets the user delete them. The constructor keeps the
 * pack id and starts load, which refills a shared observable collection from the data store and
 * resolves each file's local icon path. Choosing a row offers a delete option. A successful delete
 * removes the row and then reloads the whole list. Both paths drive the busy indicator and switch
 * between the list and the empty message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TV_Universal;
using Xamarin.DataModel;
using System.Collections.ObjectModel;
using PrineTor.Resx;

namespace PrineTor.PageXaml
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GestorFotosDetalle : ContentPage
    {
        /// <summary>
        /// Created on the first load and bound as the list's source; later loads clear and refill
        /// this same instance so the binding stays attached.
        /// </summary>
        internal ObservableCollection<LogoPaqueteB> Items { get; set; }
        String id;
        public GestorFotosDetalle( String id)
        {
            InitializeComponent();
            Title = AppResources.GestorFotos;
            this.id = id;
            // load is async void, so the constructor returns before the list is filled.
            load();

        }
       


        async void Listado_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {

            var objeto = (LogoPaqueteB)e.SelectedItem;
            if (objeto == null)
            {
                return;
            }
            // Clearing the selection raises this handler again with null, which the check above
            // returns on; it also lets the same row be picked again.
            listado.SelectedItem = null;

            // Cancel is passed as both the cancel and destruction button, so only the delete
            // option's text starts the deletion.
            if ((await DisplayActionSheet(AppResources.opciones, AppResources.Cancelar, AppResources.Cancelar, AppResources.MenuEliminar)).Equals(AppResources.MenuEliminar))
            {
                barra.IsRunning = true;
                barra.IsVisible = true;
                if (await TVOnlinePlatform.DataModel.DatosBBDD.DeleteFotoFromPack(objeto.NameFile))
                {
                    Utilidades.ShowDialog(AppResources.Eliminarfotos1 + ": " + objeto.NameFile + " " + AppResources.Eliminarlista2, "");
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
                    // Not awaited: the reload clears and refills Items from the store, and the
                    // indicator below may be hidden while it still runs.
                    load();

                }
                else
                {
                    Utilidades.ShowDialog(AppResources.FalloBorrarFoto, "TV Online Univ");
                }

                barra.IsRunning = false;
                barra.IsVisible = false;
            }
            listado.SelectedItem = null;
        }



        async void load()
        {
            barra.IsRunning = true;
            barra.IsVisible = true;

            if (Items == null)
            {
                Items = new ObservableCollection<LogoPaqueteB>();
                listado.ItemsSource = Items;
            }
            if (Items.Count != 0)
            {
                Items.Clear();
            }
            // Each stored record is copied into a bindable item whose Logo is the platform's
            // private icon path for the file name.
            foreach (LogoPaquete item in await TVOnlinePlatform.DataModel.DatosBBDD.ReadFotosFromPack(id))
            {
                string path = DependencyService.Get<IFile>().rutaIconPrivado(item.NameFile);
                
                LogoPaqueteB i = new LogoPaqueteB()

                {
                    IDPaquete = item.IDPaquete,
                    NameFile = item.NameFile,
                    isLocal=item.isLocal,
                    isOnedrive=item.isOnedrive,
                    Logo = path

                };
                Items.Add(i);
            }




            // With zero photos, the empty-state message replaces the list.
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
