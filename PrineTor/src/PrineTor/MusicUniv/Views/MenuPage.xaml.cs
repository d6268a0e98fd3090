/*
 * Builds the music section's side menu and, when an entry is picked, changes what the player area
 * shows. load fills a list of menuitem rows, each a localized title plus an icon file name, and
 * binds it to ListViewMenu. ListViewMenu_ItemSelected finds the chosen row by comparing its title
 * with the same AppResources strings. It unloads whatever HomePlayer currently shows, then either
 * loads a new view into HomePlayer and sets the MainPage title, or pushes a separate page on the
 * app's navigation stack.
 */
using System;
using System.Collections.Generic;
using PrineTor.MusicUniv.Native;
using PrineTor.PageXaml;
using PrineTor.Resx;
using Xamarin.Forms;

namespace PrineTor.MusicUniv.Views
{
    public partial class MenuPage : ContentPage
    {
        /// <summary>
        /// Holds the first entry after load runs; the other entries are reachable only through the
        /// bound list.
        /// </summary>
        private menuitem t1;
        public MenuPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            // Must follow InitializeComponent, because load writes to ListViewMenu, which the XAML
            // creates.
            this.load();
        }

        private void load()
        {
            // The order of the Add calls below is the order the rows appear in the menu.
            List<menuitem> menuitems = new List<menuitem>();

            //////////////////////////mi musica/////////////////////////////////////////
            t1 = new menuitem();
            t1.titulo = AppResources.MusicMiMusica;
            t1.imagen = "ec4f.png";
            menuitems.Add(t1);

            //////////////////////////listas reproduccion/////////////////////////////////////////
            menuitem t2 = new menuitem();
            t2.titulo = AppResources.MusicListasReproduccion;
            t2.imagen = "ea37.png";
            menuitems.Add(t2);

            //////////////////////////reproduciendo ahora/////////////////////////////////////////
            menuitem t3 = new menuitem();
            t3.titulo =AppResources.MusicReproducciendoAhora;
            t3.imagen = "f0e3.png";
            menuitems.Add(t3);

            //////////////////////////dispositivos remotos/////////////////////////////////////////
            menuitem t4 = new menuitem();
            t4.titulo = AppResources.MusicDispositivosRemotos;
            t4.imagen = "ea6c.png";
            menuitems.Add(t4);

            //////////////////////////configuracion/////////////////////////////////////////
            menuitem t5 = new menuitem();
            t5.titulo = AppResources.Configuracion;
            t5.imagen = "settings.png";
            menuitems.Add(t5);

            //////////////////////////informacion/////////////////////////////////////////
            menuitem t6 = new menuitem();
            t6.titulo = AppResources.Sobre;
            t6.imagen = "info.png";
            menuitems.Add(t6);

            // A plain List does not raise change notifications, so entries added after this
            // assignment would not appear in the menu.
            this.ListViewMenu.ItemsSource = menuitems;
        }

        private void ListViewMenu_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // A null selection, such as when the selection is cleared, returns early and leaves
            // the menu open.
            if (e.SelectedItem == null)
                return;

            var item = e.SelectedItem as menuitem;

            // Rows are identified by their localized text, so each title set in load must equal
            // the string compared here. If two resources had the same text, the first matching
            // branch would win.
            if (item.titulo.Equals(AppResources.MusicMiMusica))
            {
                // The current view gets OnUnLoad before it is replaced, so only one view is loaded
                // in HomePlayer at a time.
                if (HomePlayer.Instance.Content != null)
                {
                    (HomePlayer.Instance.Content as NewContentView).OnUnLoad();
                }

                MiMusica mm = new MiMusica();
                // OnLoad runs before the view is attached as Content; the other HomePlayer
                // branches follow the same order.
                mm.OnLoad();
                HomePlayer.Instance.Content = mm;

                MainPage.Instance.Title = AppResources.MusicMiMusica;
            }
            else if (item.titulo.Equals(AppResources.MusicListasReproduccion))
            {
                if (HomePlayer.Instance.Content != null)
                {
                    (HomePlayer.Instance.Content as NewContentView).OnUnLoad();
                }
                ListasReproduccion listasreproduccion = new ListasReproduccion();
                listasreproduccion.OnLoad();
                HomePlayer.Instance.Content = listasreproduccion;
                MainPage.Instance.Title = AppResources.MusicListasReproduccion;

            }
            else if (item.titulo.Equals(AppResources.MusicReproducciendoAhora))
            {
                if (HomePlayer.Instance.Content != null)
                {
                    (HomePlayer.Instance.Content as NewContentView).OnUnLoad();
                }
                ReproduccionActual reproduccionactual = new ReproduccionActual();
                reproduccionactual.OnLoad();
                HomePlayer.Instance.Content = reproduccionactual;
                MainPage.Instance.Title = AppResources.MusicReproducciendoAhora;

            }
            else if (item.titulo.Equals(AppResources.MusicDispositivosRemotos))
            {
                if (HomePlayer.Instance.Content != null)
                {
                    (HomePlayer.Instance.Content as NewContentView).OnUnLoad();
                }
                DispositivoRemoto dispositivoremoto = new DispositivoRemoto();
                dispositivoremoto.OnLoad();
                HomePlayer.Instance.Content = dispositivoremoto;
                MainPage.Instance.Title = AppResources.MusicDispositivosRemotos;
            }
            else if (item.titulo.Equals(AppResources.Configuracion))
            {
                // For the two page entries, the current HomePlayer view is unloaded but remains
                // assigned as Content while the new page is shown.
                if (HomePlayer.Instance.Content != null)
                {
                    (HomePlayer.Instance.Content as NewContentView).OnUnLoad();
                }
                // PushAsync is not awaited, so execution continues to close the menu while the
                // page transition is still running.
                App.mainNav.Navigation.PushAsync(new Configuracion());
            }
            else if (item.titulo.Equals(AppResources.Sobre))
            {
                if (HomePlayer.Instance.Content != null)
                {
                    (HomePlayer.Instance.Content as NewContentView).OnUnLoad();
                }
                App.mainNav.PushAsync(new Sobre());
            }
            // Runs for every non-null selection, including a title that matches none of the
            // branches, which only closes the menu.
            MainPage.Instance.IsPresented = false;

        }
    }

    /// <summary>
    /// Row data bound to the menu list; titulo is both the displayed text and the key the selection
    /// handler matches on.
    /// </summary>
    class menuitem
    {
        public string titulo { get; set; }

        public string imagen { get; set; }

    }
}
