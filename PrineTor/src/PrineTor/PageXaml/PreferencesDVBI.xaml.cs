/*
 * A Xamarin.Forms settings page for DVB-I: the user sets a registry server, turns the feature on
 * or off, browses the service lists the registry offers, and saves or removes one in local
 * storage. OnAppearing calls load, which reads the stored server and flag from Estadisticas and,
 * when a server is stored, calls load2 to fetch the registry and refill listad, the collection
 * shown in listaTV3. Tapping an entry fills the detail fields, sets IsSaved from stored lists and
 * keeps the entry in item, which IsSaved_Toggled reads. A stored list is matched by its Url, built
 * as "DVBI#" + provider name + "#" + first list name and split on '#'.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Converts;
using Xamarin.DataModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using TV_Universal;
using TV_Universal.Data;
using PrineTor.Resx;
using TV_Universal.DataModel.DVBI;

namespace PrineTor.PageXaml
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PreferencesDVBI : ContentPage
	{
		public PreferencesDVBI ()
		{
			InitializeComponent ();

            Title = AppResources.DVBI;

            // The collection is bound once here; load2 clears and refills the same instance, so
            // the view follows its change notifications.
            listaTV3.ItemsSource = listad;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            load();
        }

        void load()
        {
            string dir = Estadisticas.getServerDVBI();
            urlDVBI.Text = dir;

            nameLang.Text = AppResources.Idiomas;
            namePais.Text = AppResources.Pais;
            bool isChecked = Estadisticas.getIsDVBIActive();
            btonDVBI.IsToggled = isChecked;
            caja1.IsVisible = isChecked;
            listaTV3.IsVisible = isChecked;
            caja2.IsVisible = isChecked;

            // With no stored server there is nothing to fetch, and the registry fields stay as
            // they are.
            if (!dir.Equals(""))
            {
                load2(dir);
            }
        }

        void UpdateUrl(object sender, EventArgs e)
        {
            // Only absolute URIs pass, so a bare host name without a scheme shows the error dialog
            // and nothing is fetched.
            if (!Uri.TryCreate(urlDVBI.Text, UriKind.Absolute, out Uri uriResult))
            {
                Utilidades.ShowDialog(AppResources.errorURL, "DVBI");
                return;
            }
            load2(uriResult.ToString());
        }

        ObservableCollection<ServiceListOffering> listad = new ObservableCollection<ServiceListOffering>();

        async void load2(string dir)
        {
            try
            {
                // The server is stored only after a non-null registry comes back, so a URL that
                // yields nothing does not replace the stored one.
                ServiceListEntryPoints root = await ServiceDVBI.Instance.GetRegistry(dir);
                if (root != null)
                {
                    Estadisticas.setServerDVBI(dir);

                    ContactName contacto = root.ServiceListRegistryEntity.ContactName;
                    // Prefers the given name, then the family name, and falls back to an empty
                    // string.
                    nameGlobal.Text = contacto.GivenName != null ? contacto.GivenName : contacto.FamilyName != null? contacto.FamilyName : "";

                    string dirfi = "";
                    // Address lines are joined with "; ", so lines "A" and "B" give "A; B".
                    foreach (string direc in root.ServiceListRegistryEntity.Address.PostalAddress.AddressLine)
                    {
                        if (dirfi.Length == 0) dirfi += direc;
                        else dirfi = dirfi + "; " + direc;
                    }
                    dirfiGolbal.Text = dirfi;

                    dirfi = "";
                    // Email and telephone are joined with " - ", and either one appears alone when
                    // the other is null.
                    if (root.ServiceListRegistryEntity.ElectronicAddress.Email != null) dirfi = root.ServiceListRegistryEntity.ElectronicAddress.Email;
                    if (root.ServiceListRegistryEntity.ElectronicAddress.Telephone != null)
                    {
                        if (dirfi.Length == 0) dirfi += root.ServiceListRegistryEntity.ElectronicAddress.Telephone;
                        else dirfi = dirfi + " - " + root.ServiceListRegistryEntity.ElectronicAddress.Telephone;
                    }
                    virfiGolbal.Text = dirfi;

                    if (root.ServiceListRegistryEntity.Icon != null && root.ServiceListRegistryEntity.Icon.MediaUri != null)
                    {
                        iconGlobal.Source = new Uri(root.ServiceListRegistryEntity.Icon.MediaUri);
                    }

                    // Clearing first keeps a reload from duplicating entries. Each offering gets
                    // its provider's name in NameBase, which is later the middle part of the
                    // stored key.
                    listad.Clear();
                    foreach(ProviderOffering provider in root.ProviderOffering)
                    {
                        foreach(ServiceListOffering serv in provider.ServiceListOffering)
                        {
                            serv.NameBase = provider.Provider.Name.Text;
                            listad.Add(serv);
                        }
                    }
                }
            } catch(Exception ex)
            {

            }
        }

        /// <summary>
        /// The entry whose details are shown. It is null while ListaTV3_ItemClick fills the fields,
        /// which makes IsSaved_Toggled ignore the switch change made there.
        /// </summary>
        ServiceListOffering item = null;

        async void ListaTV3_ItemClick(object sender, ItemTappedEventArgs e)
        {
            if (!(e.Item is ServiceListOffering it))
                return;
            item = null;

            nameParent.Text = it.NameBase;
            string texto = "";
            foreach (ServiceListName name in it.ServiceListName)
            {
                if (name == null) continue;
                // A newline goes before a name only once the text is longer than two characters.
                if (texto.Length > 2) texto += "\n";
                if (name.Lang != null) texto += "(" + name.Lang + ") ";
                if (name.Text != null) texto += name.Text;
            }
            nameList.Text = texto;

            texto = "";
            foreach (string lang in it.Language)
            {
                if (lang == null) continue;
                if (!texto.Equals("")) texto = texto + ", " + lang;
                else texto = lang;
            }
            nameLang.Text = $"{AppResources.Idiomas}: {texto}";

            texto = "";
            foreach (string pais in it.TargetCountry)
            {
                if (pais == null) continue;
                if (!texto.Equals("")) texto = texto + ", " + pais;
                else texto = pais;
            }
            if (texto.Equals("")) texto = AppResources.Todos;
            namePais.Text = $"{AppResources.Pais}: {texto}";

            // The flag is a string, and only the exact value "true" ticks the box.
            regulator.IsChecked = it.RegulatorListFlag != null && it.RegulatorListFlag.Equals("true");

            List<Listas> listas = await TVOnlinePlatform.DataModel.DatosBBDD.getListasDVBI();
            bool esta = false;
            foreach (Listas lista in listas)
            {
                // A stored Url "DVBI#prov#name" splits into ["DVBI", "prov", "name"]. Index 1 is
                // compared with NameBase and index 2 with the first list name.
                string[] partes = lista.Url.Split('#');
                if (partes[2].Equals(it.ServiceListName[0].Text) && partes[1].Equals(it.NameBase))
                {
                    esta = true;
                    break;
                }
            }
            // This may raise Toggled, but item is still null, so IsSaved_Toggled returns without
            // importing or deleting.
            IsSaved.IsToggled = esta;
            item = it;
        }

        async void IsSaved_Toggled(object sender, EventArgs e)
        {
            // ajustes ->DVBI->lista-> item-> importarlo o borrarlo

            if (item == null) return;

            // Switched on: import the list unless it is already stored.
            if (((Switch)sender).IsToggled)
            {
                List<Listas> listas = await TVOnlinePlatform.DataModel.DatosBBDD.getListasDVBI();
                bool esta = false;
                foreach (Listas lista in listas)
                {
                    string[] partes = lista.Url.Split('#');
                    if (partes[2].Equals(item.ServiceListName[0].Text) && partes[1].Equals(item.NameBase))
                    {
                        esta = true;
                        break;
                    }
                }
                // An existing match stops the import, so the same list is not stored twice.
                if (esta) return;

                ServiceList service = null;
                // Each URI is tried in order, and the first non-null list is used.
                foreach(ServiceListURI uri in item.ServiceListURI)
                {
                    service = await ServiceDVBI.Instance.GetChannelsFromListDVBI(uri.URI);
                    if (service != null) break;
                }
                // Turning the switch back off re-enters this handler in the off branch, which
                // finds no stored match and returns.
                if (service == null)
                {
                    await Utilidades.ShowDialog(AppResources.ListaDVBINoDisponible, "DVBI");
                    ((Switch)sender).IsToggled = false;
                    return;
                }
                // A list is refused when none of its services has DASH delivery parameters.
                if(service.Service.Count((x) => x.ServiceInstance.DASHDeliveryParameters != null) == 0)
                {
                    await Utilidades.ShowDialog(AppResources.ListaDVBINoDisponiblePorInternet, "DVBI");
                    ((Switch)sender).IsToggled = false;
                    return;
                }

                // The list is stored under its first name with the key from the overview. If
                // saving fails, the switch is turned back off.
                if (!await TVOnlinePlatform.DataModel.DatosBBDD.GuardarListaDVBI(item.ServiceListName[0].Text, "DVBI#" + item.NameBase + "#" + item.ServiceListName[0].Text, service))
                {
                    ((Switch)sender).IsToggled = false;
                } else
                {
                    // The data source is refreshed before the hub view, so the view shows the new
                    // list.
                    await SampleDataSource.Actualizar2();
                    HubPage.actualizarVista();
                }
            } else
            {
                // Switched off: find the stored list with the same key and delete it by ID.
                // Nothing happens if it is not stored.
                List<Listas> listas = await TVOnlinePlatform.DataModel.DatosBBDD.getListasDVBI();
                bool esta = false;
                Listas listaB = null;
                foreach (Listas lista in listas)
                {
                    string[] partes = lista.Url.Split('#');
                    if (partes[2].Equals(item.ServiceListName[0].Text) && partes[1].Equals(item.NameBase))
                    {
                        listaB = lista;
                        esta = true;
                        break;
                    }
                }
                if (!esta) return;

                await TVOnlinePlatform.DataModel.DatosBBDD.deleteListas(listaB.ID);
                await SampleDataSource.Actualizar2();
                HubPage.actualizarVista();
            }
        }

        /// <summary>
        /// Stores the flag and shows or hides the same three sections that load sets from the
        /// stored value.
        /// </summary>
        void btonDVBI_Toggled(object sender, ToggledEventArgs e)
        {
            bool isChecked = e.Value;
            Estadisticas.setIsDVBIActive(isChecked);
            caja1.IsVisible = isChecked;
            listaTV3.IsVisible = isChecked;
            caja2.IsVisible = isChecked;
        }
    }
}
