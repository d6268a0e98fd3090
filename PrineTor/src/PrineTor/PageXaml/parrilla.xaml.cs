/*
 * Shows a program guide: loadData binds per-channel EPGFullParent groups to listamain while
 * toggling the anillo spinner and the txtSin empty message. Tapping a channel row raises
 * canalpulsado with the channel name as sender. Tapping a program first raises canaldetalles with
 * that EPGFull, and tapping it again raises canalpulsado only while it is airing. Every handler
 * swallows its exceptions.
 */
using System;
using System.Collections.Generic;

using Xamarin.DataModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrineTor.PageXaml
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class parrilla : ContentView
    {
        public event EventHandler canalpulsado;
        public event EventHandler canalpulsado2;

        public event EventHandler canaldetalles;

        /// <summary>
        /// Holds a new list of the loaded items, so adding to or removing from the caller's list
        /// later does not change what the ListView shows.
        /// </summary>
        private List<EPGFullParent> lista = new List<EPGFullParent>();
        
        public parrilla()
        {
            InitializeComponent();

        }

        public void Dispose()
        {

        }

        public void loadData(List<EPGFullParent> dat)
        {
            try
            {
                // An empty list shows txtSin without binding, while a null list throws here and
                // the outer catch leaves the view as it was.
                if (dat.Count == 0)
                {
                    anillo.IsVisible = false;
                    anillo.IsRunning = false;
                    txtSin.IsVisible = true;
                }
                else
                {
                    anillo.IsVisible = true;
                    anillo.IsRunning = true;
                    txtSin.IsVisible = false;

                    try
                    {
                        lista = new List<EPGFullParent>();
                        lista.AddRange(dat);
                        listamain.ItemsSource = lista;
                        listamain.IsEnabled = true;
                        anillo.IsVisible = false;
                        anillo.IsRunning = false;
                    }
                    catch (Exception)
                    {
                        anillo.IsVisible = false;
                        anillo.IsRunning = false;
                        txtSin.IsVisible = true;
                    }

                }
            }
            catch (Exception)
            {

            }
        }

        private void listamain_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                var item = (sender as ListView).SelectedItem as EPGFullParent;
                // Null arrives when the selection is cleared below, because clearing it raises
                // this handler again.
                if (item == null)
                    
                    return;

                string nombre = item.NombreCanal;
                
                (sender as ListView).SelectedItem = null;
         

                canalpulsado?.Invoke(nombre, new EventArgs());

            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Remembers the last program tapped, so a repeat tap on it can be told apart from a first
        /// tap.
        /// </summary>
        EPGFull itemSelected;
        private void CollectionView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var item = (sender as CollectionView).SelectedItem as EPGFull;

                if (item == null)
                    return;

                (sender as CollectionView).SelectedItem = null;

                // When canalpulsado has no handler, this goes to the else branch, where the invoke
                // below does nothing.
                if (itemSelected != item && canalpulsado != null)
                {
                    itemSelected = item;
                    canaldetalles?.Invoke(item, new EventArgs());
                }
                else
                {
                    long epoch_time = TV_Universal.Utilidades.ToEpochTime(DateTimeOffset.UtcNow);
                    // Both ends are inclusive: with HoraInicio 1000 and HoraFin 2000, a time of
                    // 1500 raises canalpulsado and 2001 does not.
                    if ((epoch_time >= item.HoraInicio) && (epoch_time <= item.HoraFin))
                    {
                        canalpulsado?.Invoke(item.NombreCanal, new EventArgs());
                    }
                }

            }
            catch (Exception)
            {

            }
        }
    }
}
