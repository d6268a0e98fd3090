/*
 * Shows the channel list as a Xamarin.Forms hub: channels from SampleDataSource are grouped by
 * category into a flow list, overlaid with the current EPG programme, and menu taps open the app's
 * other pages. The constructor stores itself in the static item field, so the static
 * actualizarVista can rebuild the list from any thread. OnAppearing first checks privacy
 * acceptance, then subscribes to App.stateon and reloads when a refresh is due. Loading runs
 * through ActualizarInterfaz (download plus EPG database work) and then ActualizarInterfaz2
 * (regroup plus EPG overlay), with the barra spinner shown while they run. Tapping a channel opens
 * an action sheet whose options depend on whether the channel is public and whether public list
 * access is on.
 */
using System;
using System.Collections.Generic;
using DLToolkit.Forms.Controls;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using System.Linq;
using System.ComponentModel;
using PrineTor.Resx;
using PrineTor.Helpers;
using System.Windows.Input;
using TV_Universal;
using TV_Universal.Data;
using Xamarin.DataModel;
using Plugin.Messaging;
using Plugin.Connectivity.Abstractions;
using Plugin.Connectivity;
using TVOnlinePlatform.DataModel;

namespace PrineTor.PageXaml
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HubPage : ContentPage
    {
        /// <summary>
        /// Set through setGoPais. When it is true and public list access is on, the next
        /// OnAppearing shows the countries dialog, clears the flag and opens
        /// GestionInternacionales, so the prompt shows once.
        /// </summary>
        private static bool ConfigurarPais= false;
        /// <summary>
        /// Becomes true at the end of each completed OnAppearing. While it is still false,
        /// ActualizarInterfaz may offer the EPG store dialog, so the offer can only come during
        /// this instance's first load.
        /// </summary>
        public bool cargado = false;
        /// <summary>
        /// Set to true after a successful manual refresh in goActualizar.
        /// </summary>
        public static bool loadTax = false;
        /// <summary>
        /// Counts channel openings from the list while Settings.startFullScreen is on. It is
        /// static, so the count carries across HubPage instances.
        /// </summary>
        public static int contador = 0;
        /// <summary>
        /// The most recently constructed HubPage. The static actualizarVista reaches itemlista
        /// through it, so a newer page replaces the one that gets refreshed.
        /// </summary>
        public static HubPage item; 
        /// <summary>
        /// Bound through BindingContext = this. On a long press it shows the ad-block explanation
        /// dialog.
        /// </summary>
        public Command LongPressedStack { get; set; }
        /// <summary>
        /// Makes Listado_ItemSelected ignore taps while a navigation it started is still in
        /// progress.
        /// </summary>
        private bool isBusy = false;
        /// <summary>
        /// Assigned once to listado.FlowItemsSource and holds Grouping&lt;string, DatosCanal&gt;
        /// entries. Refreshes clear and refill this same collection instead of replacing it, so the
        /// list binding stays intact.
        /// </summary>
        FlowObservableCollection<Object> itemlista = new FlowObservableCollection<Object>();
        public HubPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            // listado and barra come from the XAML, so they exist only after InitializeComponent;
            // the assignments below depend on this order.
            InitializeComponent();
            Title = AppResources.Titulo;
            listado.FlowItemsSource = itemlista;
            item = this;
            BindingContext = this;
            // Toasts "Internet: " followed by the OK text when connected, or by the no-internet
            // text when not. The handler is attached once for each constructed page.
            CrossConnectivity.Current.ConnectivityChanged += (sender, args) => {
                String msn1 = AppResources.OK;
                if (args.IsConnected == false)
                {
                    msn1 = AppResources.HablarSinInternet;
                }
                Utilidades.crearTostada("Internet: " + msn1);
            };
            // Runs fire-and-forget because checkAds is async void, so the constructor does not
            // wait for it.
            checkAds();
            // When the remote-control setting is on, starts RedP2P's announcement and then its
            // server as soon as the page is created.
            if (Estadisticas.leerControlRemoto() == true) { TV_Universal.RedP2P.ActivarAnuncio(); TV_Universal.RedP2P.ActivarServidor(); }
            LongPressedStack = new Command(() =>
            {
                Utilidades.ShowDialog(AppResources.AdblockTextmsg, AppResources.TitleAds);
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Pairs with the subscription in OnAppearing. Data refreshes signalled while the page
            // is hidden do not rebuild it, and repeated appearances do not add extra handlers.
            App.stateon -= App_stateon;
        }

        /// <summary>
        /// Calls ActualizarInterfaz without awaiting it, so errors are handled only by that
        /// method's own catch blocks.
        /// </summary>
        private void App_stateon(object sender, EventArgs e)
        {
            ActualizarInterfaz();
        }

        private async void checkAds()
        {
            // Asks the platform dataphone service whether ads are being blocked. When stopAds
            // returns true, the same dialog as the long-press command is shown.
            var rid = DependencyService.Get<Controls.dataphone>();
            var value = await rid.stopAds();
            if (value){ Utilidades.ShowDialog(AppResources.AdblockTextmsg, AppResources.TitleAds);}
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Until privacy is accepted, the page pushes Privacidad and returns before it
            // subscribes or loads anything. When the user comes back, OnAppearing runs again and
            // checks once more.
            if (Estadisticas.leerPrivacidad()==false){
                Navigation.PushAsync(new Privacidad());
                return;
            }
            App.stateon += App_stateon;
            barra.IsRunning = true;
            barra.IsVisible = true;
            // A full reload happens only when the stored refresh check or the data source says one
            // is needed. Both branches handle the pending country prompt; in the reload branch it
            // shows only after the list has loaded.
            if (Estadisticas.ComprobarActualizarLista() || SampleDataSource.requireCargar()){
                await ActualizarInterfaz();
                
                if (ConfigurarPais == true && Settings.accesoListaPublica == true)
                {
                    await Utilidades.ShowDialog(AppResources.DialogoPaisesContenido, AppResources.DialogoPaises);
                     // Cleared before navigating, so returning from GestionInternacionales does
                     // not prompt again.
                     ConfigurarPais = false;
                    await Navigation.PushAsync(new GestionInternacionales());
                }
            }
            else if (ConfigurarPais == true && Settings.accesoListaPublica == true)
            {
                await Utilidades.ShowDialog(AppResources.DialogoPaisesContenido, AppResources.DialogoPaises);
                 ConfigurarPais = false;
                await Navigation.PushAsync(new GestionInternacionales());
            }
            barra.IsVisible = false;
            barra.IsRunning = false;
            cargado = true;
        }

        /// <summary>
        /// Downloads the channel data, then does EPG work when public list access is on. If diasEPG
        /// is true, it updates the EPG database. Otherwise it reads the cached EPG list and may
        /// offer the store. An EPG error shows a dialog containing the exception text, and the list
        /// is still rebuilt. If the download itself fails, the list is rebuilt from what the data
        /// source already holds, an error dialog shows, and updateUltimaFecha(-1) is recorded.
        /// ActualizarInterfaz2 is not awaited, so barra may be hidden here before its EPG overlay
        /// finishes; it hides barra again when done.
        /// </summary>
        private async Task ActualizarInterfaz() {
            barra.IsVisible = true;
            try
            {

                await SampleDataSource.Actualizar();

                if (Settings.accesoListaPublica==true){try
                {
                   
                    if (Estadisticas.diasEPG()==true)
                        await DatosBBDD.ActualizarBBDDEPG();
                    else{
                        List<CanList> lis = await DatosBBDD.LeerEPGLista(false);
                        // The store offer needs three things: the reminder setting on, a non-empty
                        // cached EPG list, and a page that has not finished its first load.
                        if (Estadisticas.leerNotificarAvisoEPGdias()==true && lis.Count>0 && cargado==false){
                            bool res=await Utilidades.ShowDialog(AppResources.AvisoEPGAds, "EPG", AppResources.OK, AppResources.Cancelar);
                            if (res)
                                await Navigation.PushAsync(new Tienda(true));
                        }
                    }
                   
                }catch(Exception e){
                   await Utilidades.ShowDialog(AppResources.ProblemaEPG+e.ToString(),"");
                }

                }
                ActualizarInterfaz2();
            }
            catch (Exception e)
            {
                ActualizarInterfaz2();
                await Utilidades.ShowDialog(AppResources.HubpageDescarga, "");
                Estadisticas.updateUltimaFecha(-1);
            }
            
            barra.IsVisible = false;
        }

        /// <summary>
        /// Static entry point that rebuilds the list on the UI thread through the stored instance.
        /// Grouping keeps the order in which categories first appear: channels in categories A, B,
        /// A give group A with two channels, then group B with one. ActualizarEPG starts without
        /// await, so programme data fills in after the list shows. Any exception is swallowed,
        /// including the one raised when no HubPage has been constructed yet.
        /// </summary>
        public static void actualizarVista()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    var query = from item in SampleDataSource.GetItemsList()
                                group item by item.Categoria into itemGroup
                                select new Grouping<string, DatosCanal>(itemGroup.Key, itemGroup);
                    HubPage.item.itemlista.Clear();
                    item.itemlista.AddRange(query);
                    ActualizarEPG();

                }
                catch (Exception e)
                { }
            });
        }

        /// <summary>
        /// Runs only with public list access. It reads the programmes airing now and copies the
        /// name and the start and end times onto every channel whose EPG equals the entry's
        /// NombreCanal. An entry that matches no channel changes nothing, and one that matches
        /// several channels updates all of them. Errors are swallowed.
        /// </summary>
        public  static async Task ActualizarEPG()
        {
            if (Settings.accesoListaPublica == true)
            {
                try
                {
                    var auxPre = SampleDataSource.GetItemsList();
                  
                    List<EPGCanal> epgAhora = await DatosBBDD.LeerEPGAhora();
                  
                    foreach (var item in epgAhora)
                    {
                        
                        foreach (var i in auxPre.Where(v => v.EPG == item.NombreCanal))
                        {
                        
                            i.Description = item.NombrePrograma;
                            i.HoraInicio = item.originalhora;
                            i.HoraFin = item.originalhoraFin;
                        }
                    }
                }
                catch (Exception e)
                { }
            }
        }

        async void Listado_ItemSelected(System.Object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            if (isBusy)
                return;
            // Clearing the selection after navigation lets the same row be tapped again. The
            // isBusy flag is released only after the push completes.
            DatosCanal item = (DatosCanal)e.Item;
            if (item != null)
            {
                isBusy = true;
                await Navigation.PushAsync(new ItemPage(item.UniqueId));
                listado.SelectedItem = null;
             if (Settings.startFullScreen)
                    contador++;
                isBusy = false;
            }
        }
        /// <summary>
        /// Regroups the data source into the shared itemlista and awaits the EPG overlay.
        /// Exceptions are swallowed, so barra is always hidden at the end. It is async void, so
        /// callers cannot wait for it.
        /// </summary>
        async void ActualizarInterfaz2() {
       
            barra.IsRunning = true;
            barra.IsVisible = true;
            try
            {
                
                    var query = from item in SampleDataSource.GetItemsList()
                                group item by item.Categoria into itemGroup
                                select new Grouping<string, DatosCanal>(itemGroup.Key, itemGroup);
                    itemlista.Clear();
                    itemlista.AddRange(query);
                    
                await ActualizarEPG();
            }
            catch (Exception e)
            { }
            barra.IsRunning = false;
            barra.IsVisible = false;
            
        }
        /// <summary>
        /// Manual refresh through Actualizar2. On success, barra is hidden by ActualizarInterfaz2.
        /// On failure, the error dialog is shown and then barra is hidden here.
        /// </summary>
        internal async void goActualizar(object sender, EventArgs e)
        {
            barra.IsRunning = true;
            barra.IsVisible = true;
            try
            {
                await SampleDataSource.Actualizar2();
                loadTax = true;
                ActualizarInterfaz2();
            }
            catch (Exception) { await Utilidades.ShowDialog(AppResources.HubpageDescarga, "");
                barra.IsRunning = false;
                barra.IsVisible = false;
            }
        }

        /// <summary>
        /// Each menu handler pushes a fresh instance of its page. goAyuda and goTutorial both open
        /// Ayuda.
        /// </summary>
        internal void goAdd(object sender, EventArgs e)
        {
            Navigation.PushAsync( new Add());
        }

        internal void goAyuda(object sender, EventArgs e)
        {
            Navigation.PushAsync( new Ayuda());
        }

        internal void goEPG(object sender, EventArgs e)
        {
            // The EPG page needs public list access and an EPG server. A null server and the
            // literal string "null" are both treated as absent.
            if (Settings.accesoListaPublica == false) { Utilidades.ShowDialog(AppResources.accesoListaPublica, "www.tvportal.example"); return; }
            if (Estadisticas.leerServerEPG() == null) {Utilidades.ShowDialog(AppResources.EPGNoDisponible, ""); return; }
          else  if (Estadisticas.leerServerEPG().Equals("null")) {Utilidades.ShowDialog(AppResources.EPGNoDisponible, ""); return; }
            Navigation.PushAsync( new EPGPage());
        }

        internal void goBuscar(object sender, EventArgs e){
            Navigation.PushAsync( new Buscador());
        }

        internal void goTutorial(object sender, EventArgs e){
            Navigation.PushAsync( new Ayuda());
        }

        internal void goFavoritos(object sender, EventArgs e){
            Navigation.PushAsync( new Favoritos());
        }
        internal void goRecording(object sender, EventArgs e){
            Navigation.PushAsync(new AllGrabaciones());
        }
        internal void goVod(object sender, EventArgs e){
            Navigation.PushAsync(new VoDList());
        }
        internal void goFAQ(object sender, EventArgs e){
            Navigation.PushAsync( new FAQS());
        }
        internal void goContacto(object sender, EventArgs e){
            Navigation.PushAsync( new Contacto());
        }
        internal void goListas(object sender, EventArgs e){
            Navigation.PushAsync(new GestorListas());
        }
        internal void goPaises(object sender, EventArgs e){
            // Like gotienda, this needs public list access; otherwise it shows the access dialog
            // and does not navigate.
            if (Settings.accesoListaPublica == false) { Utilidades.ShowDialog(AppResources.accesoListaPublica, "www.tvportal.example"); return; }
        Navigation.PushAsync(new GestionInternacionales());
        }
        
        internal void goConfi(object sender, EventArgs e){
            Navigation.PushAsync( new Configuracion());
        }

        internal void gotienda(object sender, EventArgs e)
        {
            if (Settings.accesoListaPublica == false) { Utilidades.ShowDialog(AppResources.accesoListaPublica, "www.tvportal.example"); return; }
        Navigation.PushAsync( new Tienda(false));
        }
        
        internal void goSobre(object sender, EventArgs e){
            Navigation.PushAsync( new Sobre());
        }
        internal void goCanales(object sender, EventArgs e){
            Navigation.PushAsync( new GestorPrivadas());
        }

        /// <summary>
        /// Sets the static flag that the next OnAppearing reads. Because the flag is static, it
        /// applies to whichever HubPage appears next.
        /// </summary>
        public static void setGoPais(bool v)
        {
            ConfigurarPais = v;
        }
        /// <summary>
        /// Deletes the stored channel only when its IDLista is 0; otherwise it shows the
        /// EliminarCanal3 message and changes nothing. The confirmation dialog after deleting is
        /// not awaited, so the reload through Actualizar2 and the list rebuild run while it is on
        /// screen.
        /// </summary>
        async  void eliminarCanal(DatosCanal item)
        {
            if (item == null) return;
            CanList c = await DatosBBDD.ProcesadoCanalID(item.UniqueId);
            if (c.IDLista == 0)
            {
                await DatosBBDD.DeleteCanPrivada(c);
                Utilidades.ShowDialog(AppResources.EliminarCanal1 + " " + c.Nombre + " " + AppResources.EliminarCanal2,"");
                await SampleDataSource.Actualizar2();
                ActualizarInterfaz2();
            }
            else
            {
                 await Utilidades.ShowDialog(AppResources.EliminarCanal3, "");
            }
        }

        /// <summary>
        /// Tap handler for a channel cell, whose gesture parameter is the DatosCanal. It returns
        /// early if there is no item or no stored CanList. Public channels offer favourite, public
        /// manager, the guide (only with public list access), VOD and remote play. Private channels
        /// also offer delete, edit, email sharing and the private manager. Cancel is passed as both
        /// the cancel and destroy text, so choosing it matches none of the branches. Any exception
        /// ends the handler silently.
        /// </summary>
        async void TapGestureRecognizer_Tapped(System.Object sender, System.EventArgs e)
        {
          try{
            DatosCanal item=  (e as Xamarin.Forms.TappedEventArgs).Parameter as DatosCanal;
            if (item == null) return;
              String action=null;
            CanList canal = await DatosBBDD.ProcesadoCanalID(item.UniqueId);
                if (canal == null) return;
                if (canal.Public==true)
                {
                    String[] eleccion = null;
                    if (Settings.accesoListaPublica == true) eleccion = new string[5] {
                                                            AppResources.addFavorito, 
                                                           AppResources.GestorCanalesPublicos,
                                                           AppResources.GuiadeProgramacion,
                                                           AppResources.BtALaCarta,
                                                            AppResources.playremote
                                                           };
                    else eleccion =  new string[4] {
                                                             AppResources.addFavorito,
                                                           AppResources.GestorCanalesPublicos,                                                          
                                                            AppResources.BtALaCarta,
                                                            AppResources.playremote
                                                           };
                    action = await DisplayActionSheet(AppResources.QueDeseaHacer, AppResources.Cancelar, AppResources.Cancelar,eleccion
                                                           );
            }
            else
            {
                    action = await DisplayActionSheet(AppResources.QueDeseaHacer, AppResources.Cancelar, AppResources.Cancelar,
                                                           AppResources.addFavorito,

                                                            AppResources.GuiadeProgramacion,
                                                            AppResources.BotonEliminar,
                                                            AppResources.Editar,
                                                            AppResources.CompartirCorreo,
                                                           AppResources.GestorCanalesPrivados,
                                                          
                                                            AppResources.BtALaCarta,
                                                            AppResources.playremote
                                                           );
            }
            // The public-channel manager option opens GestorPrivadas, the same page as the
            // private-channel manager option.
            if (action.Equals(AppResources.GestorCanalesPublicos))
            {
                await Navigation.PushAsync(new GestorPrivadas());
            }
            else if (action.Equals(AppResources.GuiadeProgramacion))
            {
                // The guide needs a configured EPG server and a channel EPG other than "null". It
                // also needs either diasEPG or the Utilidades.AccesoEPG flag; the flag is reset
                // before navigating, so it allows one opening.
                if (Estadisticas.leerServerEPG() == null) { Utilidades.ShowDialog(AppResources.EPGNoDisponible, ""); return; }
                  else  if (Estadisticas.leerServerEPG().Equals("null")) { Utilidades.ShowDialog(AppResources.EPGNoDisponible, ""); return; }
                    if (canal.EPG.ToString().Equals("null")) { await Utilidades.ShowDialog(AppResources.DialogoSinEPG, ""); return; }
                    if (Estadisticas.diasEPG() || Utilidades.AccesoEPG)
                    {
                        Utilidades.AccesoEPG = false;
                        await Navigation.PushAsync(new ListaEPGCanal(canal.EPG));
                    }
                    else
                        await Utilidades.ShowDialog(AppResources.AccesoEPGCanal, "");
                 }
                else if (action.Equals(AppResources.BotonEliminar))
                {
                    // Not awaited, so the handler ends while the deletion and reload continue.
                    eliminarCanal(item);
                }
                else if (action.Equals(AppResources.Editar))
                {
                    await Navigation.PushAsync(new EditarCanal(item));
                }
                else if (action.Equals(AppResources.CompartirCorreo))
                {
                    // The body joins the greeting, the share text with the channel title, and the
                    // Compartir4 text with the channel content, separated by "\n\r". It is sent
                    // only if the device can send email.
                    var body = AppResources.Hola + " \n\r"+AppResources.BodyShare + " " + item.Title + "\n\r " + AppResources.Compartir4+" " + item.Content;
                    var messageSms = CrossMessaging.Current.EmailMessenger;
                    if (messageSms.CanSendEmail)
                    {
                        messageSms.SendEmail("contact@tvportal.example",AppResources.AsuntoShareCanal, body);
                    }
                }
                else if (action.Equals(AppResources.GestorCanalesPrivados))
                {
                    await Navigation.PushAsync( new GestorPrivadas());
                }
                else if (action.Equals(AppResources.playremote))
                {
                    // Awaits restoring the last device first. If a server is then known, the
                    // channel is sent to it directly. Otherwise the channel is stored in
                    // RedP2P.itemSendShare and the device list opens for the user to pick one.
                    await Utilidades.getLastDevice();
                    if (RedP2P.servidor != null)
                    {
                        RedP2P.conectar(canal);
                    }
                    else
                    {
                        RedP2P.itemSendShare = canal;
                        await Navigation.PushAsync(new AllDevicesRemotes());
                    }
                }
                else if (action.Equals(AppResources.addFavorito))
                {
                   AddFavoritoCanal(item);
                }
                else if (action.Equals(AppResources.BtALaCarta))
                {
                    // An empty VOD value and the strings "null" and "(null)" all count as having
                    // no VOD. Otherwise the stored CanList is placed in RedP2P.ChannelVoD before
                    // VoDView opens.
                    if (item.VOD == null || item.VOD.Equals("") || item.VOD.Equals("null") || item.VOD.Equals("(null)")) { Utilidades.ShowDialog(AppResources.SinVOD, "TV Online Univ"); return; }
                    TV_Universal.RedP2P.ChannelVoD = await DatosBBDD.ProcesadoCanalID(item.UniqueId);
                    await Navigation.PushAsync(new VoDView());
                }
            }catch(Exception er){ }
            }

        /// <summary>
        /// Toggles the favourite flag. A channel that is not a favourite is marked at once, both in
        /// the database and on the displayed DatosCanal. An existing favourite is cleared only
        /// after the user confirms, and the displayed item and stored CanList then stay in step.
        /// </summary>
        async void AddFavoritoCanal(DatosCanal item){
            if (item == null) return;
            CanList c = await DatosBBDD.ProcesadoCanalID(item.UniqueId);
            if (c.Favorito == false)
            {
                c.Favorito = true;
                await DatosBBDD.ActualizarCanalPrivado(c);
                item.Favorito = true;
            }
            else
            {
                bool res = await Utilidades.ShowDialog(AppResources.deleteFavorito, AppResources.Favoritos, AppResources.si, AppResources.no);
                if (res)
                {
                    c.Favorito = false;
                    item.Favorito = false;
                    await DatosBBDD.ActualizarCanalPrivado(c);
                }
            }
        }

        void TapGestureRecognizer_Tapped_1(System.Object sender, System.EventArgs e)
        {
           var myPage = App.main; 
           // Flips IsPresented on App.main, opening or closing its side menu.
           myPage.IsPresented = ! myPage.IsPresented;
        }

    }
}
