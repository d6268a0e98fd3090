/*
 * Lists the stored playback lists, lets the user pick one as the current playback list, and
 * creates new ones. loadRutas refills Rutas from BBDD. nuevaLista saves a list named by Nombre,
 * turns WillAdd off and then reloads Rutas so the new list appears.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using PrineTor.MusicUniv.Models;
using PrineTor.MusicUniv.Services;
using PrineTor.PageXaml;
using Xamarin.DataModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using YoutubeExplode;
using YoutubeExplode.Search;
using YoutubeExplode.Videos;
using static Xamarin.Essentials.Permissions;

namespace PrineTor.MusicUniv.ViewModels
{
    public class ListasViewModel : BaseViewModel
    {
        public ObservableCollection<Lista> Rutas = new ObservableCollection<Lista>();
        public Lista Selected
        {
            get
            {
                return selec;
            }
            set
            {
                selec = value;
                // A null selection is stored but skips both the playback change and the change
                // notification.
                if (selec == null)
                {
                    return;
                }
                // The player is switched to the chosen list by its ID before the selection change
                // is raised.
                CoreMusic.Instance.ajustarListaReproduccion(value.ID);
                OnPropertyChanged(nameof(Selected));

            }
        }
        bool willadd;
        public bool WillAdd
        {
            get
            {
                return willadd;
            }
            set
            {
                willadd = value;
                OnPropertyChanged(nameof(WillAdd));
            }
        }
        string nombre = "";
        public string Nombre
        {
            get
            {
                return nombre;
            }
            set
            {
                nombre = value;
                OnPropertyChanged(nameof(Nombre));
            }
        }
        Lista selec;
        public ListasViewModel()
        {
            WillAdd = false;
            Nombre = "";
        }
        internal async Task loadRutas()
        {
            try
            {
                // The query runs before Clear, so if it throws, Rutas keeps its previous items.
                List<Lista> adds = await BBDD.Instance.getListarListaReproduccion();
                Rutas.Clear();
                foreach (Lista add in adds)
                {
                    Rutas.Add(add);
                }

            }
            catch (Exception e)
            {

            }
        }

        internal async Task nuevaLista()
        {
            // An empty name does nothing. Nombre is not reset after saving, and each list gets a
            // fresh GUID as its ID, so lists with the same name stay distinct.
            if (!Nombre.Equals(""))
            {
                await BBDD.Instance.addNuevoListaReproduccion(new Lista() { ID = Guid.NewGuid().ToString(), NombreLista = Nombre });
                WillAdd = false;
                OnPropertyChanged(nameof(WillAdd));
                await loadRutas();
            }
        }

    }
}
