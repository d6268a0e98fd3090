using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using PrineTor.MusicUniv.Models;
using PrineTor.MusicUniv.Services;
using PrineTor.Resx;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PrineTor.MusicUniv.ViewModels
{
    public class EditarListaReproduccionViewModel : BaseViewModel
    {
        public ObservableCollection<CancionesListaReproduccion> Items = new ObservableCollection<CancionesListaReproduccion>();
        List<ItemLista> listado = new List<ItemLista>();
        public string IDLista { get; set; }
        public CancionesListaReproduccion Selected { get; set; }
        public ICommand BTActualizar { get; }
        public EditarListaReproduccionViewModel(Lista ll)
        {
            BTActualizar = new Command(() =>
            {
                loadItems();
            });
            IDLista = ll.ID;
        }
        internal async void BTgo(CancionesListaReproduccion can)
        {
            if (can == null)
            {
                return;
            }

            string[] options = { AppResources.MusicSubir, AppResources.MusicBajar, AppResources.MusicBorrar };
            Selected = can;
            string action = await App.Current.MainPage.DisplayActionSheet(AppResources.MusicOptions, AppResources.Cancelar, null, options);
            if (AppResources.MusicSubir.Equals(action))
            {
                MoverArriba();
                await savedItems();
            }
            else if (AppResources.MusicBajar.Equals(action))
            {
                MoverAbajo();
                await savedItems();
            }
            else if (AppResources.MusicBorrar.Equals(action))
            {
                await eliminarCancion(can);
                await loadItems();
            }
        }
        internal async Task loadItems()
        {
            if (IDLista != null)
            {
                Items.Clear();
                listado.Clear();
                foreach (ItemLista item in await BBDD.Instance.getListarItemListaReproduccion(IDLista))
                {
                    listado.Add(item);
                    CancionesListaReproduccion sss = new CancionesListaReproduccion();
                    Cancion c = await BBDD.Instance.getCancion(item.IDCancion);
                    if (c == null)
                    {
                        continue;
                    }
                    sss.Album = c.Album;
                    sss.Artista = c.Artista;
                    sss.Duration = c.Duration;
                    sss.Genero = c.Genero;
                    sss.IDCancion = c.ID;
                    sss.isLocal = c.isLocal;
                    sss.NombreArchivo = c.NombreArchivo;
                    sss.Origen = c.Origen;
                    sss.Titulo = c.Titulo;
                    sss.ID = item.ID;
                    sss.IDLista = item.IDLista;
                    sss.Posicion = item.IDPosicion;
                    Items.Add(sss);
                }
            }
        }
        internal async Task eliminarCancion(CancionesListaReproduccion can)
        {
            BBDD.Instance.RemoveItemListaReproduccion(can.ID);
            Items.Remove(can);
      
            await savedItems();
                       await loadItems();
        }
        internal async Task savedItems()
        {
            for (int i = 0; i < Items.Count; i++)
            {
                foreach (ItemLista ii in listado)
                {
                    if (ii.ID.Equals(Items[i].ID))
                    {
                        ii.IDPosicion = i + 1;
                    }
                }
            }
            await BBDD.Instance.UpdateItemListaReproduccion(listado);
        }
        private void MoverArriba()
        {
            if (Selected == null)
            {
                return;
            }
            var index = Items.IndexOf(Selected);
            var itemChoosen = Selected;
            if (index > 0)
            {
                Items.Remove(Selected);
                Items.Insert(index - 1, itemChoosen);
            }
        }

        private void MoverAbajo()
        {
            if (Selected == null)
            {
                return;
            }
            var index = Items.IndexOf(Selected);
            var itemChoosen = Selected;
            if (index + 1 < Items.Count)
            {
                Items.Remove(Selected);
                Items.Insert(index + 1, itemChoosen);
            }
        }
    }
}
