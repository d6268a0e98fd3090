/*
 * Builds a settings menu of thirteen entries, each a localized title paired with an icon file
 * name, and shows it in the listado list. When a row is tapped, the handler compares that row's
 * title with the same resource strings and pushes the matching page onto the navigation stack held
 * in App.mainNav. The title text is both the label and the lookup key, so an entry opens a page
 * only if its title equals the text checked by one branch of the tap handler.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrineTor.PageXaml
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Configuracion : ContentPage
    {
        public Configuracion()
        {
            InitializeComponent();

            this.Title = Resx.AppResources.Configuracion;

            // Rows appear in the order they are added here; the tap handler does not depend on
            // this order, because it matches rows by title rather than by index.
            List<menuitem> lista = new List<menuitem>();

            menuitem item = new menuitem();
            item.titulo = Resx.AppResources.conectividad;
            item.imagen = "conectividad.png";
            lista.Add(item);

            item = new menuitem();
            item.titulo = Resx.AppResources.Sincronizacion;
            item.imagen = "sync.png";
            lista.Add(item);

            item = new menuitem();
            item.titulo = Resx.AppResources.video;
            item.imagen = "video.png";
            lista.Add(item);

            item = new menuitem();
            item.titulo = Resx.AppResources.personalizacion;
            item.imagen = "custom.png";
            lista.Add(item);

            item = new menuitem();
            item.titulo = Resx.AppResources.Tienda;
            item.imagen = "store.png";
            lista.Add(item);

            item = new menuitem();
            item.titulo = Resx.AppResources.Mantenimiento;
            item.imagen = "broom.png";
            lista.Add(item);

            item = new menuitem();
            item.titulo = Resx.AppResources.DVBI;
            item.imagen = "dvbi.png";
            lista.Add(item);

            item = new menuitem();
            item.titulo = Resx.AppResources.GestorFotos;
            item.imagen = "packicon.png";
            lista.Add(item);

            item = new menuitem();
            item.titulo = Resx.AppResources.GestorEPG;
            item.imagen = "list.png";
            lista.Add(item);
            item = new menuitem();
            item.titulo = Resx.AppResources.MusicDescargas;
            item.imagen = "descargar.png";
            lista.Add(item);

            item = new menuitem();
            item.titulo = Resx.AppResources.MusicTransferencias;
            item.imagen = "transfer.png";
            lista.Add(item);

            item = new menuitem();
            item.titulo = Resx.AppResources.Musicpersonalizacion;
            item.imagen = "e771.png";
            lista.Add(item);

            item = new menuitem();
            item.titulo = Resx.AppResources.Imagepersonalizacion;
            item.imagen = "eb9f.png";
            lista.Add(item);

            // Assigned once the list is complete; a plain List raises no change notifications, so
            // items added to it after this point would not appear in the view.
            listado.ItemsSource = lista;
        }

        /// <summary>
        /// Each comparison is tried in turn and the first equal title wins, so two resources with
        /// identical text would always open the earlier page in this chain, and a title that
        /// matches none opens nothing.
        /// </summary>
        private void Listado_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            menuitem item = (menuitem)e.Item;

            // A null item returns here, before the selection is cleared at the end.
            if (item == null) return;

            // string.Equals compares ordinally and case-sensitively, so the title must be exactly
            // the resource text the constructor stored.
            if (item.titulo.Equals(Resx.AppResources.conectividad))
            {
                 // PushAsync is not awaited, so the handler goes on to clear the selection while
                 // the new page is still being pushed.
                 App.mainNav.Navigation.PushAsync(new Conectividad());
            }
            else if (item.titulo.Equals(Resx.AppResources.Sincronizacion))
            {
                App.mainNav.Navigation.PushAsync(new Sincronizacion());
            }
            else if (item.titulo.Equals(Resx.AppResources.video))
            {
                App.mainNav.Navigation.PushAsync(new Video());
            }
            else if (item.titulo.Equals(Resx.AppResources.personalizacion))
            {
                App.mainNav.Navigation.PushAsync(new Personalizacion());
            }
            else if (item.titulo.Equals(Resx.AppResources.Tienda))
            {
                App.mainNav.Navigation.PushAsync(new Tienda(false));
            }
            else if (item.titulo.Equals(Resx.AppResources.DVBI))
            {
                App.mainNav.Navigation.PushAsync(new PreferencesDVBI());
            }
            else if (item.titulo.Equals(Resx.AppResources.GestorFotos))
            {
                App.mainNav.Navigation.PushAsync(new GestorFotos());
            }
            else if (item.titulo.Equals(Resx.AppResources.GestorEPG))
            {
                App.mainNav.Navigation.PushAsync(new GestorEPG());
            }
            else if (item.titulo.Equals(Resx.AppResources.Mantenimiento))
            {
                App.mainNav.Navigation.PushAsync(new Mantenimiento());
            }
            else if (item.titulo.Equals(Resx.AppResources.MusicDescargas))
            {
                App.mainNav.Navigation.PushAsync(new MusicUniv.Views.Descargas());
            }
            else if (item.titulo.Equals(Resx.AppResources.MusicTransferencias))
            {
                App.mainNav.Navigation.PushAsync(new MusicUniv.Views.SendSong());
            }
            else if (item.titulo.Equals(Resx.AppResources.Musicpersonalizacion))
            {
                App.mainNav.Navigation.PushAsync(new MusicUniv.Views.ConfiguracionMusic());
            }
            else if (item.titulo.Equals(Resx.AppResources.Imagepersonalizacion))
            {
                App.mainNav.Navigation.PushAsync(new ImageUniv.Views.ConfiguracionImage());
            }

            // Clearing the selection keeps the tapped row from staying highlighted when the user
            // returns to this page.
            listado.SelectedItem = null;
        }
    }
}
