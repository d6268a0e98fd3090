/*
 * Loads the stored channel lists into Items, lets the user move one by tapping it and typing a new
 * 1-based position, and writes the chosen order back. load copies each stored list into a new item
 * whose ID equals its position. The tap handler and refreshUI move one item and renumber all of
 * them. goSave matches each item to a freshly fetched stored record by Nombre and Url, gives it
 * the new order and visibility, refreshes shared data and the hub view, then leaves the page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using TV_Universal;
using TV_Universal.Data;
using TVOnlinePlatform.DataModel;
using Xamarin.DataModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrineTor.PageXaml
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GestorPrivadas : ContentPage
    {
        public ObservableCollection<CanList> Items
        {
            get;
            set;
        }

        public string description
        {
            get;
            set;
        }

        public GestorPrivadas()
        {
            Items = new ObservableCollection<CanList>();
            description = Resx.AppResources.descriptionChangePosition;
            InitializeComponent();
            Title = Resx.AppResources.GestorCanalesPrivados;
            // load is async void and not awaited, so the constructor returns before any item is
            // added; BindingContext is set only once loading ends.
            load();
        }

        private async void load()
        {
            List< CanList> lista = await DatosBBDD.getCanListas();
            // IDs start at 1 and follow list order, which the tap handler and refreshUI treat as
            // positions.
            int cont = 1;
            var servidores = await DatosBBDD.getListaServidor();
            foreach (CanList o in lista)
            {
                CanList p = new CanList();
                p.Alias = o.Alias;
                p.ID = cont;
                p.IDLista = o.IDLista;
                if (o.Public)
                {
                    // Public lists resolve their image through the first server's name, so at
                    // least one server must exist whenever a public list is present.
                    p.Imagen = DatosBBDD.PeticionesImageners2Lista(o.Imagen, servidores[0].Nombre);
                }
                else
                {
                    p.Imagen = o.Imagen;
                }

                p.Nombre = o.Nombre;
                p.Tipo = o.Tipo;
                p.Url = o.Url;
                p.Visibilidad = o.Visibilidad;
                Items.Add(p);
                cont++;
            }
            BindingContext = this;
        }

        private void Lista_ItemTap(object sender, ItemTappedEventArgs e)
        {
            int posOld = (e.Item as CanList).ID;
            Controls.EntryPopup popup = new Controls.EntryPopup(Resx.AppResources.changeNumber, posOld.ToString(), new string[] { Resx.AppResources.OK, Resx.AppResources.Cancelar });
            popup.PopupClosed += (o, closedArgs) =>
            {
                if (closedArgs.Button == Resx.AppResources.OK)
                {
                    try
                    {
                        int pos =Convert.ToInt32(closedArgs.Text);
                        // Accepts 1 to Items.Count; with 5 items, 0 or 6 shows the limit dialog,
                        // and non-numeric text throws and is caught below with the same dialog.
                        if (pos > 0 && pos <= Items.Count)
                        {
                            (e.Item as CanList).ID = pos;
                            refreshUI(posOld, pos);
                        }
                        else
                        {
                            Utilidades.ShowDialog(Resx.AppResources.limitePosicion + Items.Count.ToString(),"");
                        }
                       
                    }
                    catch (Exception ex)
                    {
                        Utilidades.ShowDialog(Resx.AppResources.limitePosicion + Items.Count.ToString(), "");
                    }
                }
            };

            popup.Show();            
        }

        private void refreshUI(int oldpos, int newpos)
        {
            // Moving from 2 to 4 in [A,B,C,D,E]: removing B gives [A,C,D,E], inserting at index 3
            // gives [A,C,D,B,E], and the loop renumbers them 1 to 5.
            CanList element = Items[oldpos - 1];
            Items.RemoveAt(oldpos - 1);
            Items.Insert(newpos - 1, element);
            for (int i = 0; i < Items.Count; i++)
            {
                Items[i].ID = i + 1;
            }
        }

        private async void goSave(object sender, EventArgs e)
        {
            barra.IsRunning = true;
            barra.IsVisible = true;
            List<CanList> lista = new List<CanList>();
            var original = await DatosBBDD.getCanListas();
            int cont = 1;
            // Removing each matched record and breaking at once keeps the same record from being
            // reused for duplicate items; items with no match are skipped and do not advance cont.
            foreach (CanList b in Items)
            {
                foreach (CanList linkOriginal in original)
                {
                    if (linkOriginal.Nombre.Equals(b.Nombre) && linkOriginal.Url.Equals(b.Url))
                    {
                        linkOriginal.ID = cont;
                        linkOriginal.Visibilidad = b.Visibilidad;
                        lista.Add(linkOriginal);
                        cont++;
                        original.Remove(linkOriginal);
                        break;
                    }
                }
            }
           
            await DatosBBDD.updateListaCanListas(lista);
            await SampleDataSource.Actualizar2();
            HubPage.actualizarVista();
            await Navigation.PopAsync();
        }

        private void goCancel(object sender, EventArgs e)
        {
            // Leaves without saving; reorders and visibility changes live only in Items until
            // goSave writes them.
            Navigation.PopAsync();
        }

        private void btdesactivar_Click(object sender, EventArgs e)
        {
            // Only the in-memory items change; nothing is stored unless goSave runs.
            foreach (CanList a in Items)
            {
                a.Visibilidad = false;
            }
        }
    }
}
