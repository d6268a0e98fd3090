/*
 * Shows the stored external EPG entries and lets the user delete one. The constructor starts load,
 * which reads the entries, binds them to the list and shows either the list or the empty-state
 * message. Picking an entry opens an action sheet; on delete it removes the entry, updates the
 * shared data source and the hub view, then reloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TVOnlinePlatform;
using TVOnlinePlatform.DataModel;
using PrineTor.Resx;
using TV_Universal;
using TV_Universal.Data;
using Xamarin.DataModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrineTor.PageXaml
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GestorEPG : ContentPage
	{
		internal List<EPGExterno> Items { get; set; }
		public GestorEPG()
		{
			InitializeComponent();
			Title = AppResources.GestorListas;
			// load is async void and isn't awaited, so the constructor returns before Items is
			// filled.
			load();
		}
		async void Listado_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			var objeto = e.SelectedItem as EPGExterno;
			if (objeto == null)
			{// esto impide que se ejecute doble vez el evento
				return;
			}
			// Clearing the selection fires ItemSelected again with null, which the check above
			// ignores.
			this.listado.SelectedItem = null;
			var action = await DisplayActionSheet(AppResources.opciones, AppResources.Cancelar, AppResources.Cancelar, AppResources.BotonEliminar);

			if (action == AppResources.BotonEliminar)
			{
				barra.IsRunning = true;
				barra.IsVisible = true;
				bool retorno = await DatosBBDD.DeleteEPGExterno(objeto);
				if (retorno)
				{
					Utilidades.ShowDialog(AppResources.EliminarEPGExterno + ": " + objeto.Name + " " + AppResources.Eliminarlista2, "");
				}
				else
				{
					Utilidades.ShowDialog(AppResources.FalloBorrarEPGExterno, "");
				}
				// The local list is pruned whatever the delete returned, so visibility can be set
				// before the reload.
				Items.Remove(objeto);
				if (Items.Count() == 0)
				{
					this.listado.IsVisible = false;
					this.msg.IsVisible = true;

				}
				else
				{
					this.listado.IsVisible = true;
					this.msg.IsVisible = false;
				}
				await SampleDataSource.Actualizar2();
				HubPage.actualizarVista();
				barra.IsRunning = false;
				barra.IsVisible = false;

			}
			this.listado.SelectedItem = null;
			// Runs after every choice, including Cancel, and rereads the entries from storage.
			load();
		}
		async void load()
		{
			barra.IsRunning = true;
			barra.IsVisible = true;
			Items = await DatosBBDD.ReadEPGExterno();
			if (Items.Count == 0)
			{// si no hay listas, poner aviso a usuario de que no hay listas.
				listado.IsVisible = false;
				msg.IsVisible = true;
			}
			else
			{
				listado.IsVisible = true;
				msg.IsVisible = false;
			}
			// A plain List raises no change events, so the list only shows changes when
			// ItemsSource is set again here.
			listado.ItemsSource = Items;
			barra.IsRunning = false;
			barra.IsVisible = false;
		}
	}
}
