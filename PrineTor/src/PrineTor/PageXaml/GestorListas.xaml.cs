/*
 * Shows the stored lists read through DatosBBDD in a list view, or a message instead when there
 * are none, and offers actions for each list through an action sheet: delete, share by email,
 * show, hide and convert to local. The constructor starts load, which fetches the lists and binds
 * them. Each selected action awaits its DatosBBDD call, and delete, show and hide then refresh
 * SampleDataSource and HubPage. The handler always ends by calling load again, and the barra
 * spinner is shown while loading or deleting.
 */
using Microsoft.AppCenter.Analytics;

using Plugin.Messaging;

using System;
using System.Collections.Generic;
using System.Linq;


using TVOnlinePlatform.DataModel;

using TV_Universal;

using PrineTor.Resx;

using Xamarin.DataModel;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrineTor.PageXaml
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GestorListas : ContentPage
    {
        /// <summary>
        /// Holds the result of the latest DatosBBDD.getListas call and is the list view's source;
        /// load replaces it and delete removes from it.
        /// </summary>
        internal List<Listas> Items { get; set; }
        public GestorListas()
        {
            InitializeComponent();
            this.Title = AppResources.GestorListas;
            // load is async void, so the constructor returns before the data arrives and the
            // spinner covers the wait.
            load();
        }

        async void Listado_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            Listas objeto = (Listas)e.SelectedItem;
            // Clearing the selection on the next line raises this event again with a null item,
            // which this check ignores; clearing also lets the same row be tapped again.
            if (objeto == null) return;
            listado.SelectedItem = null;

            string[] buttons = new string[]{AppResources.BotonEliminar,
                AppResources.CompartirCorreo,
                AppResources.MenuFlyMostrarLista,
                AppResources.MenuFlyOcultarLista, AppResources.MenuFlyConvert2LocalList};
            // The chosen button's text is compared with each resource string; Cancel matches none
            // and goes straight to the reload at the end.
            string action = await DisplayActionSheet(AppResources.opciones, AppResources.Cancelar, AppResources.Cancelar, buttons);

            if (action.Equals(AppResources.BotonEliminar))
            {
                barra.IsRunning = true;
                barra.IsVisible = true;
                await DatosBBDD.deleteListas(objeto.ID);
                Utilidades.ShowDialog(AppResources.Eliminarlista1+": " + objeto.Nombre + " " + AppResources.Eliminarlista2, "");
                // Items is a plain List and does not notify the view, so the view catches up when
                // load rebinds at the end.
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
                // Refreshes the shared data source and then the hub page so they stop showing the
                // deleted list.
                await TV_Universal.Data.SampleDataSource.Actualizar2();
                HubPage.actualizarVista();
                barra.IsRunning = false;
                barra.IsVisible = false;
            }
            else if (action.Equals(AppResources.CompartirCorreo))
            {
                try
                {
                    string cuerpo = AppResources.MensHola + " \n\r" + AppResources.Compartir3 + objeto.Nombre + "\n\r" + AppResources.Compartir4 + " " + objeto.Url;
                    IEmailTask email = CrossMessaging.Current.EmailMessenger;
                    // If the device cannot send email, nothing is shown to the user.
                    if (email.CanSendEmail)
                    {
                        email.SendEmail("", AppResources.Compartir1, cuerpo);
                    }
                }
                catch (Exception ex)
                {
                    await Utilidades.ShowDialog(AppResources.FalloEmail, "");
                }
            }
            else if (action.Equals(AppResources.MenuFlyMostrarLista))
            {
                try
                {
                    await DatosBBDD.updateVisibilidadListas(true, objeto.ID);
                    await TV_Universal.Data.SampleDataSource.Actualizar2();
                    HubPage.actualizarVista();
                }
                catch (Exception exc)
                {

                }
            }
            else if (action.Equals(AppResources.MenuFlyOcultarLista))
            {
                try
                {
                    await DatosBBDD.updateVisibilidadListas(false, objeto.ID);
                    await TV_Universal.Data.SampleDataSource.Actualizar2();
                    HubPage.actualizarVista();
                }
                catch (Exception exc)
                {

                }
            }
            else if (action.Equals(AppResources.MenuFlyConvert2LocalList))
            {
                try
                {
                    // A Url of "file" marks a list that is already private, so the user is told so
                    // instead of converting it.
                    if(objeto.Url.Equals("file"))
                    {
                        await Utilidades.ShowDialog(AppResources.ListIsJustPrivate, AppResources.GestorListas);
                    }
                    else 
                        await DatosBBDD.updateList2Local(objeto.ID);
                }
                catch (Exception exc)
                {

                }
            }

            listado.SelectedItem = null;
            // Every branch, Cancel included, reloads the lists from the database so the view
            // matches what is stored.
            load();

        }



        async void load()
        {
            barra.IsRunning = true;
            barra.IsVisible = true;
            Items = await DatosBBDD.getListas();

            // An empty result hides the list view and shows msg; any entries do the opposite.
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

            listado.ItemsSource = Items;
            barra.IsRunning = false;
            barra.IsVisible = false;
        }
    }
}
