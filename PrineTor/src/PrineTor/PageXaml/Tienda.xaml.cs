/*
 * Drives a store page that shows the user's extra EPG and TV day counters, lets them earn days by
 * watching a rewarded interstitial ad, redeems coupon codes against a server, signs license
 * accounts in and out, and lists purchasable store items. The constructor fills the counters
 * through iniTienda, which ends by calling updateUISync to refresh license labels and the ad
 * banner. The static field nucleo holds the latest page, and the static refreshStore event from
 * Utilidades reruns iniTienda(true) on the main thread. The ad buttons set the static addDias and
 * tipo fields before showing the ad.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrineTor.PageXaml
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Tienda : ContentPage
    {
        /// <summary>
        /// The most recently constructed page; iniTienda writes its counter labels through this
        /// reference rather than through this.
        /// </summary>
        private static Tienda nucleo;
        /// <summary>
        /// Set to true by both ad buttons just before an ad is requested.
        /// </summary>
        public static bool addDias = false;
        /// <summary>
        /// Set to 0 by the EPG ad button and to 1 by the TV ad button.
        /// </summary>
        public static int tipo = 0;
        /// <summary>
        /// Static, so the refreshStore subscription is added only by the first page built in the
        /// process; later pages skip it.
        /// </summary>
        public static bool register = false;
        public Tienda(bool ini)
        {
            InitializeComponent();
            nucleo = this;
            Disappearing += Tienda_Disappearing;
            Appearing += Tienda_Appearing;
            Title = Resx.AppResources.Tienda;
            // Any failure while filling the counters is swallowed so that construction still
            // finishes.
            try
            {
                iniTienda();
            }
            catch (Exception)
            {

            }

            // With ini true, the EPG ad flow starts at once, as if its button had been tapped with
            // a null sender.
            if (ini)
            {
                epgAnuncio_Click(null, new EventArgs());
            }
            // UpdateItemsStore is async void and is not awaited, so the item list fills in after
            // the constructor returns.
            UpdateItemsStore();
            if (!register)
            {
                register = true;
                TV_Universal.Utilidades.refreshStore += Utilidades_refreshStore;
            }
        }

        /// <summary>
        /// Each time the page appears, a rewarded interstitial is requested so that it is ready
        /// later, since both ad buttons only show an ad when IsRewardedInterstitialLoaded is true.
        /// </summary>
        private void Tienda_Appearing(object sender, EventArgs e)
        {
            MarcTron.Plugin.CrossMTAdmob.Current.LoadRewardedInterstitial("ca-app-pub-0000000000000000/0000000000", null);
        }

        /// <summary>
        /// Handles the static refreshStore event; the work is marshalled to the main thread because
        /// it updates labels. It refreshes with ask set to true and then requests the next ad.
        /// </summary>
        private void Utilidades_refreshStore(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {

                iniTienda(true);
                MarcTron.Plugin.CrossMTAdmob.Current.LoadRewardedInterstitial("ca-app-pub-0000000000000000/0000000000", null);
            });

        }



        private void Tienda_Disappearing(object sender, EventArgs e)
        {
        }



        /// <summary>
        /// Redraws the counters with ask set to true, on the main thread.
        /// </summary>
        private void Tienda_anuncioMostrado(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                iniTienda(true);
            });
        }

        /// <summary>
        /// Reads three counters from Estadisticas into labels; the third shows the counter over the
        /// smart TV ad limit, for example 3 and 5 give "3/5". It then calls updateUISync, which is
        /// async void, so this method returns before that sync finishes.
        /// </summary>
        public void iniTienda(bool ask = false)
        {
            int value = TV_Universal.Estadisticas.leerDiasEPG();
            nucleo.diasEPGExtend.Text = value.ToString();
            int value2 = TV_Universal.Estadisticas.leerDiasTV();
            nucleo.diasTVExtend.Text = value2.ToString();
            int value3 = TV_Universal.Estadisticas.leerContador2();
            nucleo.diasTV2Extend.Text = value3.ToString() + "/" + TV_Universal.Estadisticas.getAdsDiasSmartTV().ToString();
            updateUISync(ask);

        }
        /// <summary>
        /// If no ad is loaded, only a wait dialog appears and the page goes on waiting for
        /// Tienda_Appearing or refreshStore to load one. If an exception is thrown and the device
        /// is online, an error dialog appears, and one EPG day is granted directly when
        /// cuotadiaAnuncio returns true.
        /// </summary>
        private async void epgAnuncio_Click(object sender, EventArgs e)
        {
            try
            {

                addDias = true;
                tipo = 0;

                if (!MarcTron.Plugin.CrossMTAdmob.Current.IsRewardedInterstitialLoaded())
                {
                    await TV_Universal.Utilidades.ShowDialog(Resx.AppResources.AnuncioEsperar, "");

                }
                else
                {
                    MarcTron.Plugin.CrossMTAdmob.Current.ShowRewardedInterstitial();
                }

            }
            catch (Exception)
            {
                if (await TV_Universal.Estadisticas.internet())
                {
                    TV_Universal.Utilidades.ShowDialog(Resx.AppResources.AnuncioError, "");
                    if (TV_Universal.Estadisticas.cuotadiaAnuncio())
                    {
                        TV_Universal.Estadisticas.addDiasEPG(1);
                    }
                }

            }



        }

        /// <summary>
        /// Unlike the EPG ad, this one needs a signed-in license session, and any exception is
        /// ignored with no fallback grant.
        /// </summary>
        private async void tvAnuncio_Click(object sender, EventArgs e)
        {
            if (await TV_Universal.gestionLicencia.iniciado())
            {
                try
                {
                    addDias = true;
                    tipo = 1;

                    if (!MarcTron.Plugin.CrossMTAdmob.Current.IsRewardedInterstitialLoaded())
                    {
                        await TV_Universal.Utilidades.ShowDialog(Resx.AppResources.AnuncioEsperar, "");

                    }
                    else
                    {
                        MarcTron.Plugin.CrossMTAdmob.Current.ShowRewardedInterstitial();
                    }


                }
                catch (Exception)
                {

                }
            }
            else
            {
                TV_Universal.Utilidades.ShowDialog(Resx.AppResources.RequiereLogin, "");
            }

        }

        private void enviarCupon(object sender, EventArgs e)
        {
            cupon();
        }

        /// <summary>
        /// Sends the typed code, encoded as UTF-8 and then Base64 (for example "ABC" becomes
        /// "QUJD"), to the EPG server. It then applies the promotion type that the server returns.
        /// A type that matches none of the four branches changes nothing.
        /// </summary>
        private async void cupon()
        {
            try
            {
                string base64EncodedBytes = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(codCupon.Text));
                // The URL is built before the null check; joining a null server string still gives
                // a string, so the check below is what decides whether a request is made.
                var url = TV_Universal.Estadisticas.leerServerEPG() + "?v=" + TVOnlinePlatform.DataModel.DatosBBDD.getVersion();
                if (TV_Universal.Estadisticas.leerServerEPG() != null)
                {

                    System.Uri uri = new Uri(url);
                    string msgweb = await TV_Universal.Utilidades.WebPostPromo(base64EncodedBytes, uri);
                    Xamarin.DataModel.Promo respuesta = TVOnlinePlatform.DataModel.DatosBBDD.obtenerPromo(msgweb);
                    if (respuesta.tipo.Equals("EPGExtend"))
                    {
                        TV_Universal.Utilidades.ShowDialog(Resx.AppResources.EPGExtendPromo + respuesta.cantidad, "");
                        TV_Universal.Estadisticas.addDiasEPG(respuesta.cantidad);
                        iniTienda();
                    }
                    else if (respuesta.tipo.Equals("Anuncios"))
                    {
                        TV_Universal.Utilidades.ShowDialog(Resx.AppResources.AnunciosPromo1 + respuesta.cantidad, "");
                        // Stores an absolute expiry rather than a count: a quantity of 30 sets the
                        // paid-ads end to 30 days from now.
                        TV_Universal.Estadisticas.updateAnunciosPagados(DateTimeOffset.Now.AddDays(respuesta.cantidad));

                    }
                    else if (respuesta.tipo.Equals("combo"))
                    {
                        TV_Universal.Utilidades.ShowDialog(Resx.AppResources.ComboPromo1 + respuesta.cantidad, "");
                        TV_Universal.Estadisticas.updateAnunciosPagados(DateTimeOffset.Now.AddDays(respuesta.cantidad));
                        TV_Universal.Estadisticas.addDiasEPG(respuesta.cantidad);
                    }
                    else if (respuesta.tipo.Equals("error"))
                    {
                        await TV_Universal.Utilidades.ShowDialog(Resx.AppResources.noExisteCodigo, "");
                    }
                }
                else
                {
                    await TV_Universal.Utilidades.ShowDialog(Resx.AppResources.servidorcuponerror, "");
                }
            }
            catch (Exception)
            {
                await TV_Universal.Utilidades.ShowDialog(Resx.AppResources.servidorcuponerror + "pata", "");
            }
            // Runs after the success path and the error paths alike, so the counters always show
            // the latest values.
            iniTienda();
        }

        private void Sync(object sender, EventArgs e)
        {
            iniTienda();
        }
        private async void btiniciar_Clicked(object sender, EventArgs e)
        {
            // The login is awaited so that updateUISync sees the new session state.
            await Xamarin.DataModel.NubeOneDrive.Instance.login();
            updateUISync();
        }
        private void btCerrar_Clicked(object sender, EventArgs e)
        {
            TV_Universal.gestionLicencia.cerrarSesion();
            updateUISync();
        }
        private async void btCleanAll_Clicked(object sender, EventArgs e)
        {
            // Accounts are deleted before the session is closed, and the UI is refreshed before
            // the reminder dialog blocks.
            await TV_Universal.gestionLicencia.DeleteAllAccounts();
            TV_Universal.gestionLicencia.cerrarSesion();
            updateUISync();
            await TV_Universal.Utilidades.ShowDialog(Resx.AppResources.recordatorioborradolicencias, "");

        }

        /// <summary>
        /// When signed in, it syncs the license state, swaps the login and logout buttons, and
        /// shows the paid EPG and ad dates, using the "no license" text where a date equals
        /// DateTimeOffset.MinValue. It also fills the account list. In every case it then hides or
        /// shows the ad banner.
        /// </summary>
        private async void updateUISync(bool ask=false)
        {
            if (await TV_Universal.gestionLicencia.iniciado())
            {
                // Awaited before any label is filled, so the dates and the account list are read
                // only after the sync completes.
                await TV_Universal.gestionLicencia.sincronizarEstado(false, ask);
                btiniciar.IsVisible = false;
                btcerrar.IsVisible = true;
                DateTimeOffset value = TV_Universal.Estadisticas.leerEPGPagados();
                if (value != DateTimeOffset.MinValue)
                {
                    cajalicepg.Text = string.Format("{0:d}", value);
                }
                else
                {
                    cajalicepg.Text = Resx.AppResources.nohaylicencia;
                }
                DateTimeOffset value2 = TV_Universal.Estadisticas.leerAnunciosPagados();
                if (value2 != DateTimeOffset.MinValue)
                {
                    cajalicads.Text = string.Format("{0:d}", value2);
                }
                else
                {
                    cajalicads.Text = Resx.AppResources.nohaylicencia;
                }
                if (TV_Universal.gestionLicencia.listaUI.Count > 0)
                {
                    cajaliclistas.Text = " " + TV_Universal.gestionLicencia.listaUI.Count.ToString();
                }
                else
                {
                    cajaliclistas.Text = Resx.AppResources.nohaylicencia;
                }
                var estados = new System.Collections.Generic.List<PrineTor.MusicUniv.Models.CuentaUsuario>();
                foreach (PrineTor.MusicUniv.Models.CuentaUsuario item in TV_Universal.gestionLicencia.listaUI)
                {
                    // Builds new display-only rows that hold only the name, the "valid until" text
                    // and the expiry date; the original account objects are not bound.
                    estados.Add(new PrineTor.MusicUniv.Models.CuentaUsuario() { NombreExtra = item.NombreExtra + " " + Resx.AppResources.validohasta + " " + item.FechaExpiracion.ToString() });
                }
                listaLicenciasLista.ItemsSource = estados;
                // Allows 28 units per row, so three accounts give a height of 84.
                listaLicenciasLista.HeightRequest = (estados.Count * 18) + (estados.Count * 10);

            }
            else
            {
                btiniciar.IsVisible = true;
                btcerrar.IsVisible = false;
            }
            // A true result deactivates the banner and false activates it; failures from either
            // call are ignored.
            if (TV_Universal.Utilidades.consultaEstadoAnuncios())
            {
                try
                {
                    publi2.desactivar();
                }
                catch (Exception)
                {
                }
            }
            else
            {
                try
                {
                    publi2.activar();
                }
                catch (Exception)
                {
    
                }
            }


        }

        private async void UpdateItemsStore()
        {

            // Store items are loaded asynchronously, and an empty list switches to the fallback
            // element that stands in for the list.
            System.Collections.Generic.List<Xamarin.DataModel.ItemTienda> lista = await TVOnlinePlatform.DataModel.DatosBBDD.LeerTienda();
            if (lista.Count > 0)
            {
                listaitemstienda.ItemsSource = lista;
                listaitemstienda.IsVisible = true;
                // Allows 145 units per item, so two items give a height of 290.
                listaitemstienda.HeightRequest = (lista.Count * 135) + (lista.Count * 10);
                noDisponibleGoWeb.IsVisible = false;
            }
            else
            {
                listaitemstienda.ItemsSource = lista;
                listaitemstienda.IsVisible = false;
                noDisponibleGoWeb.IsVisible = true;
            }

        }

        private void listaitemstienda_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                Xamarin.DataModel.ItemTienda seleccionado = e.Item as Xamarin.DataModel.ItemTienda;
                // A null item or a null or malformed URL makes the Uri constructor throw, which
                // leads to the error dialog below. The launcher result is discarded.
                _ = Launcher.TryOpenAsync(new Uri(seleccionado.UrlDirecto));
            }
            catch (Exception)
            {
                TV_Universal.Utilidades.ShowDialog(Resx.AppResources.FalloAbrirTienda, "");
            }
        }


    }
}
