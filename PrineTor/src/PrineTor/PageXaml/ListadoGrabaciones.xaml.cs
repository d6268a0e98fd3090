/*
 * A Xamarin.Forms page that lists recordings from DatosBBDD in an ObservableCollection bound to
 * the list view, reloading on every appearance and on pull-to-refresh. Tapping an item either
 * offers to stop a live recording or opens it in ItemPage. Context-menu handlers take the
 * recording from the MenuItem's CommandParameter to share, transfer over RedP2P, rename, delete or
 * show its size. Rename and delete clear the refrescar flag and reload so the list shows the
 * change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TV_Universal;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.IO;
using Xamarin.DataModel;
using System.Collections.ObjectModel;
using TV_Universal.grabar;
using TVOnlinePlatform.DataModel;
using PrineTor.Resx;
using Xamarin.Essentials;

namespace PrineTor.PageXaml
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ListadoGrabaciones : ContentPage
	{
		/// <summary>
		/// Set while Refrescar runs; a call made meanwhile returns at once instead of loading a
		/// second time.
		/// </summary>
		bool refrescar;
		/// <summary>
		/// Bound once as ItemsSource in the constructor; refreshes change it in place so the list
		/// view sees each update.
		/// </summary>
		ObservableCollection<ArchivosVideo> lista = new ObservableCollection<ArchivosVideo>();
		public ListadoGrabaciones()
		{
			InitializeComponent();
			listado.ItemsSource = lista;
		}
		protected override void OnAppearing()
		{
			base.OnAppearing();
			Refrescar();
		}
		void listado_Refreshing(object sender, System.EventArgs e)
		{
			Refrescar();
		}
		/// <summary>
		/// Loads the grouped recordings (argument true) and replaces the contents of lista. The
		/// finally block hides the activity indicator, clears the guard and ends the list's
		/// pull-to-refresh state even if the query throws.
		/// </summary>
		async Task Refrescar()
		{
			if (refrescar)
				return;
			refrescar = true;
			barra.IsVisible = true;
			barra.IsRunning = true;

			try
			{
				List<ArchivosVideo> l = await DatosBBDD.ListarGrabacionGrupos(true);

				if (lista.Count() != 0)
					lista.Clear();
				foreach (ArchivosVideo v in l)
				{
					lista.Add(v);
				}
			}
			finally
			{
				barra.IsRunning = false;
				barra.IsVisible = false;
				refrescar = false;
				listado.IsRefreshing = false;
			}

		}
		async void Listado_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			ArchivosVideo video = (ArchivosVideo)e.SelectedItem;

			if (video == null)
				return;

			// Clearing the selection lets the same item be tapped again; the event this raises has
			// a null SelectedItem and returns at the check above.
			listado.SelectedItem = null;

			// A live recording is not opened; the user is asked whether to stop it, and on yes it
			// is stopped by file name and marked as not live.
			if (video.isLive == true)
			{
				Utilidades.ShowDialog(AppResources.IsRecording, "TV Online Univ");
				var result = await Utilidades.ShowDialog(AppResources.seguroPararGrabacion, "TV Online Univ", AppResources.si, AppResources.no);
				if (result)
				{
					GestorGrabaciones.detenerGrabacion(video.NameFile);
					video.isLive = false;
				}
				return;
			}
			// Resets the shared P2P message before the playback page opens.
			RedP2P.paquete = new mensajeP2P();
			Navigation.PushAsync(new ItemPage(null, video, null));

			return;

		}
		async void export(System.Object sender, System.EventArgs e)
		{
			try
			{
				ArchivosVideo grabacion = (sender as MenuItem).CommandParameter as ArchivosVideo;
				// Recordings are stored under a "grabaciones" folder in the app data directory,
				// named by NameFile.
				String path = Path.Combine(Path.Combine(FileSystem.AppDataDirectory, "grabaciones"), grabacion.NameFile);
				FileInfo f = new FileInfo(path);
				var request = new ShareFileRequest
				{
					Title = grabacion.Alias,
					File = new ShareFile(path)
				};

				await Share.RequestAsync(request);
			}
			catch (Exception ex)
			{

			}
		}
		void transfer(System.Object sender, System.EventArgs e)
		{
			try
			{
				ArchivosVideo grabacion = (sender as MenuItem).CommandParameter as ArchivosVideo;

				// With no remote server chosen, the user is sent to the device list to pick one.
				if (RedP2P.servidor != null)
				{
					try
					{
						RedP2P.conectarTransferencia(grabacion);
					}
					catch (Exception ex)
					{
					}
				}
				else
				{
					Utilidades.ShowDialog(AppResources.seleccionarDispositivo, "TV Online Univ");
					Navigation.PushAsync(new AllDevicesRemotes());
				}

			}
			catch (Exception ex)
			{

			}


		}
		async void rename(System.Object sender, System.EventArgs e)
		{
			try
			{
				ArchivosVideo grabacion = (sender as MenuItem).CommandParameter as ArchivosVideo;
				string nombre = await DisplayPromptAsync("TV Online Univ", AppResources.NewNameRecording, AppResources.OK, AppResources.Cancelar);
				// Cancel gives null and an empty entry is ignored, so Alias stays unchanged in
				// both cases.
				if (nombre == null || nombre.Equals(""))
					return;
				grabacion.Alias = nombre;
				await DatosBBDD.ActualizarGrabacion(grabacion);
				// Clears the guard so the reload below is not skipped if another refresh is still
				// running.
				refrescar = false;
				await Refrescar();
			}
			catch (Exception ex)
			{

			}
		}
		async void delete(System.Object sender, System.EventArgs e)
		{
			try
			{
				ArchivosVideo grabacion = (sender as MenuItem).CommandParameter as ArchivosVideo;
				var result = await Utilidades.ShowDialog(AppResources.seguroBorrarGrabacion, "TV Online Univ", AppResources.si, AppResources.no);
				if (result)
				{
					barra.IsVisible = true;
					barra.IsRunning = true;
					await GestorGrabaciones.deleteGrabacion(grabacion);
					refrescar = false;
					await Refrescar();
					barra.IsVisible = false;
					barra.IsRunning = false;
				}
			}
			catch (Exception ex)
			{

			}
		}
		async void properties(System.Object sender, System.EventArgs e)
		{
			try
			{
				ArchivosVideo grabacion = (sender as MenuItem).CommandParameter as ArchivosVideo;

				double l = await GestorGrabaciones.sizeGrabacion(grabacion);
				// Converts bytes to megabytes rounded to two decimals, e.g. 5767168 bytes becomes
				// 5.5.
				l = Math.Round(l / (1024 * 1024), 2);

				await Utilidades.ShowDialog(AppResources.infograbacion1 + grabacion.Alias + AppResources.infograbacion2 + l.ToString() + "MB", "TV Online Univ");
			}
			catch (Exception ex)
			{

			}
		}
		void goTimers(object sender, EventArgs e)
		{
			Navigation.PushAsync(new GestorTimers());
		}
	}
}
