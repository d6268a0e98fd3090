/*
 * Builds a side menu as a list of title-and-icon entries and sends each tap to a navigation method
 * on the shared HubPage.item instance. The list is rebuilt in the constructor and again each time
 * the page appears, so the optional countries entry follows the current value of
 * Settings.accesoListaPublica. A tap is matched by comparing the entry's localized title with the
 * same AppResources strings used to build it, so an entry and its branch must use the same
 * resource. After a tap the selection is cleared and the flyout held in App.main is closed.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PrineTor.Helpers;

namespace PrineTor.PageXaml
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Menu : ContentPage
    {
        public Menu()
        {
            InitializeComponent();
            load();
            // The handler is attached only once, here; load only replaces ItemsSource, so calling
            // it again never adds another handler.
            listado.ItemTapped += Listado_ItemTapped;

            // Hides the navigation bar for this page only.
            NavigationPage.SetHasNavigationBar(this, false);
        }



        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Rebuilding here means a settings change made on another page shows up the next time
            // the menu opens.
            load();
        }



        /// <summary>
        /// Each call builds a new list in display order, so the order of the Add calls below is the
        /// order on screen. Only the countries entry is conditional: with access on there are 16
        /// entries, otherwise 15.
        /// </summary>
        void load()
        {
            List<menuitem> datos = new List<menuitem>();

            menuitem t1 = new menuitem();
            t1.titulo = Resx.AppResources.Add;
            t1.imagen = "plus.png";
            datos.Add(t1);

            menuitem t15 = new menuitem();
            t15.titulo = Resx.AppResources.Favoritos;
            t15.imagen = "fav.png";
            datos.Add(t15);

            menuitem t2 = new menuitem();
            t2.titulo = Resx.AppResources.GestorCanales;
            t2.imagen = "editchannel.png";
            datos.Add(t2);

            menuitem t3 = new menuitem();
            t3.titulo = Resx.AppResources.EPG;
            t3.imagen = "list.png";
            datos.Add(t3);

            menuitem tvod = new menuitem();
            tvod.titulo = Resx.AppResources.VoDSeccion;
            tvod.imagen = "e954.png";
            datos.Add(tvod);

            menuitem t4 = new menuitem();
            t4.titulo = Resx.AppResources.Actualizar;
            t4.imagen = "refresh.png";
            datos.Add(t4);

            menuitem t5 = new menuitem();
            t5.titulo = Resx.AppResources.Buscar;
            t5.imagen = "search.png";
            datos.Add(t5);

            menuitem tuto = new menuitem();
            tuto.titulo = Resx.AppResources.Tutorial;
            tuto.imagen = "info.png";
            datos.Add(tuto);

            menuitem t6 = new menuitem();
            t6.titulo = Resx.AppResources.faq;
            t6.imagen = "question.png";
            datos.Add(t6);

            menuitem t11 = new menuitem();
            t11.titulo = Resx.AppResources.Contacto;
            t11.imagen = "question.png";
            datos.Add(t11);

            menuitem t7 = new menuitem();
            t7.titulo = Resx.AppResources.GestorListas;
            t7.imagen = "trash.png";
            datos.Add(t7);

            // When public list access is off, the GestorPaises entry is not built at all, so its
            // branch in the tap handler cannot be reached.
            if (Settings.accesoListaPublica)
            {
                menuitem tu = new menuitem();
                tu.titulo = Resx.AppResources.GestorPaises;
                tu.imagen = "world.png";
                datos.Add(tu);
            }

            menuitem t8 = new menuitem();
            t8.titulo = Resx.AppResources.Configuracion;
            t8.imagen = "settings.png";
            datos.Add(t8);


           menuitem t12 = new menuitem();
            t12.titulo = Resx.AppResources.Recordings;
            t12.imagen = "recording.png";
            datos.Add(t12);

            menuitem t13 = new menuitem();
            t13.titulo = Resx.AppResources.Sobre;
            t13.imagen = "info.png";
            datos.Add(t13);

            menuitem t14 = new menuitem();
            t14.titulo = Resx.AppResources.ProgramEPG;
            t14.imagen = "list.png";
            datos.Add(t14);


            // Assigning a new list replaces the previous entries instead of adding to them.
            listado.ItemsSource = datos;

        }



        /// <summary>
        /// Finds the action by the tapped entry's title, calls it, then always clears the selection
        /// and closes the flyout, even when no title matches.
        /// </summary>
        private void Listado_ItemTapped(object sender, ItemTappedEventArgs e)
        {

            menuitem data = (menuitem)e.Item;

            // A null item returns before the selection is cleared or the flyout is closed.
            if (data == null)
                return;

            // Matching uses string equality on localized text. If two resources translate to the
            // same text, the earlier branch in this chain handles both.
            if (data.titulo.Equals(Resx.AppResources.Add))
            {
                HubPage.item.goAdd(null, new EventArgs());
            }
            else if (data.titulo.Equals(Resx.AppResources.GestorCanales))
            {
                HubPage.item.goCanales(null, new EventArgs());
            }
            else if (data.titulo.Equals(Resx.AppResources.EPG))
            {
                HubPage.item.goEPG(null, new EventArgs());
            }
            else if (data.titulo.Equals(Resx.AppResources.Actualizar))
            {
                HubPage.item.goActualizar(null, new EventArgs());
            }
            else if (data.titulo.Equals(Resx.AppResources.Buscar))
            {
                HubPage.item.goBuscar(null, new EventArgs());
            }
            else if (data.titulo.Equals(Resx.AppResources.Tutorial))
            {
                HubPage.item.goTutorial(null, new EventArgs());
            }
            else if (data.titulo.Equals(Resx.AppResources.faq))
            {
                HubPage.item.goFAQ(null, new EventArgs());
            }
            else if (data.titulo.Equals(Resx.AppResources.Contacto))
            {
                HubPage.item.goContacto(null, new EventArgs());
            }
            else if (data.titulo.Equals(Resx.AppResources.GestorListas))
            {
                HubPage.item.goListas(null, new EventArgs());
            }
            else if (data.titulo.Equals(Resx.AppResources.GestorPaises))
            {
                HubPage.item.goPaises(null, new EventArgs());
            }
            else if (data.titulo.Equals(Resx.AppResources.Configuracion))
            {
                HubPage.item.goConfi(null, new EventArgs());
            }
            else if (data.titulo.Equals(Resx.AppResources.Tienda))
            {
                HubPage.item.gotienda(null, new EventArgs());
            }
            else if (data.titulo.Equals(Resx.AppResources.Sobre))
            {
                HubPage.item.goSobre(null, new EventArgs());
            }
            else if (data.titulo.Equals(Resx.AppResources.Favoritos))
            {
                HubPage.item.goFavoritos(null, new EventArgs());
            }
            else if (data.titulo.Equals(Resx.AppResources.Recordings))
            {
                HubPage.item.goRecording(null, new EventArgs());
            }
            else if (data.titulo.Equals(Resx.AppResources.VoDSeccion))
            {
                HubPage.item.goVod(null, new EventArgs());
            }
            else if (data.titulo.Equals(Resx.AppResources.ProgramEPG))
            {
                // This is the one entry that pushes a page directly on HubPage.item's Navigation
                // instead of calling a go method. PushAsync is not awaited, so the flyout closes
                // while the push is still running.
                HubPage.item.Navigation.PushAsync(new ListaEPG());
            }


            // Clearing SelectedItem removes the highlight from the tapped row. The cast requires
            // App.main to be a FlyoutPage; any other page type throws InvalidCastException.
            listado.SelectedItem = null;
            ((FlyoutPage)App.main).IsPresented = false;

        }

    }

    /// <summary>
    /// Holds one row of the menu. titulo is both the visible label and the key the tap handler
    /// matches on, and imagen is the icon's file name.
    /// </summary>
    class menuitem
    {
        public string titulo { get; set; }
        public string imagen { get; set; }

    }
}
