/*
 * Shows the EPG channel list: it refreshes the EPG data, reads the list into Items and binds the
 * page to itself while a busy indicator runs. Picking a channel or the goAhora action opens
 * ListaEPGCanal only when Estadisticas.diasEPG() is true or Utilidades.AccesoEPG is set, and it
 * clears that flag so it allows a single pass. Otherwise a dialog is shown.
 */
using System;
using System.Collections.Generic;
using TV_Universal;
using PrineTor.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.DataModel;
using TVOnlinePlatform.DataModel;
namespace PrineTor.PageXaml
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListaEPG : ContentPage
    {
        public List<CanList> Items { get; set; }
        public ListaEPG()
        {
            InitializeComponent();
            Title = AppResources.EPG;
            // load is async void, so the constructor returns before the list arrives.
            load();
        }
        async void load()
        {
            barra.IsVisible = true;
            barra.IsRunning = true;
            await DatosBBDD.ActualizarBBDDEPG();
            Items = await DatosBBDD.LeerEPGLista(false);
            // Binding happens only after Items is filled, since Items raises no change
            // notification.
            BindingContext = this;
            barra.IsVisible = false;
            barra.IsRunning = false;
        }
        async void Listado_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            CanList _item = (CanList)e.SelectedItem;
            if (_item != null)
            {
                if (Estadisticas.diasEPG() || Utilidades.AccesoEPG)
                {
                    Utilidades.AccesoEPG = false;
                    await Navigation.PushAsync(new ListaEPGCanal(_item.EPG));
                }
                else
                    await Utilidades.ShowDialog(AppResources.AccesoEPGCanal, "");
            }
            // Clearing the selection lets the same channel be picked again.
            listado.SelectedItem = null;
        }
        async void goAhora(object sender, EventArgs e)
        {
            if (Estadisticas.diasEPG() || Utilidades.AccesoEPG)
            {
                Utilidades.AccesoEPG = false;
                // An empty string stands in for a selected channel's EPG value.
                await Navigation.PushAsync(new ListaEPGCanal(String.Empty));
            }
            else
                await Utilidades.ShowDialog(AppResources.AccesoEPGCanal, "");
        }
    }
}
