/*
 * Backs a synchronization screen: its commands push or pull a backup to a peer device found on the
 * P2P network, log in to OneDrive, upload or download the saved state, produce share links and
 * sync channel logos. The constructor builds every command once, and each command runs an async
 * void handler that wraps its work in try/catch. Most handlers set IsBusy for the length of the
 * work. The OneDrive login flag and the share flag live in Helpers.Settings rather than in fields,
 * so they persist between instances. After a successful download from either source, the hub data
 * is reloaded and the view is refreshed, in that order.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using PrineTor.PageXaml;
using TVOnlinePlatform.DataModel;
using TVOnlinePlatform.ViewModel;
using Xamarin.DataModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Server;

namespace PrineTor.ViewModel
{
    public class SincronizacionViewModel : viewModelBase
    {
        /// <summary>
        /// Backing fields for the bound properties below; the strings start empty rather than null,
        /// so bound labels show blank text.
        /// </summary>
        string email = "";
        string id1 = "";
        string id2 = "";
        bool cajatv = false;
        string fecha = "";
        string pass = "";
        bool cajapass = false;

        public SincronizacionViewModel()
        {
            // Each handler is async void, so Execute returns before the work ends and any
            // exception has to be caught inside the handler itself.
            BTbackupremote = new Command(() => { goBTbackupremote(); });
            BTbackupremoteGet = new Command(() => { goBTbackupremoteGet(); });
            BTInitTV = new Command(() => { goBTInitTV(); });
            BTInitNube = new Command(() => { goBTInitNube(); });
            BTNubeUpload = new Command(() => { goBTNubeUpload(); });
            BTNubeDownload = new Command(() => { goBTNubeDownload(); });
            BTNubeSalir = new Command(() => { goBTNubeSalir(); });
            BTNubeSharePublic = new Command(() => { goBTNubeSharePublic(); });
            // This command only shows or hides the password box; the link itself is built by
            // BTGetSharePass from the Pass typed there.
            BTNubeSharePass = new Command(() => { CajaPass = !CajaPass; });
            BTGetSharePass = new Command(() => { goBTGetSharePass(); });
            BTSyncLogos = new Command(() => { goBTSyncLogos(); });
            // The persisted login flag is read here, so an earlier login leads straight to
            // fetching the last upload date; the task is not awaited, so Fecha is filled in after
            // the constructor returns.
            if (IsNubeInit)
            {
                estadoNube();
            }
        }

        /// <summary>
        /// getLastDevice is awaited before RedP2P.servidor is checked; a null server ends the
        /// command with an incompatibility dialog and nothing is sent.
        /// </summary>
        private async void goBTbackupremote()
        {
            try
            {
                await TV_Universal.Utilidades.getLastDevice();

                if (TV_Universal.RedP2P.servidor == null)
                {
                    await TV_Universal.Utilidades.ShowDialog(Resx.AppResources.IncompatibleNubeBackup, Resx.AppResources.remote);
                    return;
                }
                //hago envio de mis datos a mi destino
                if (await ClientServer.Instance.SendRemoteBackup(TV_Universal.RedP2P.servidor.direccion))
                {
                    await TV_Universal.Utilidades.ShowDialog(Resx.AppResources.OperacionCorrecta, "TV Online Univ");
                }
                else
                {
                    await TV_Universal.Utilidades.ShowDialog(Resx.AppResources.OperacionFallida, "TV Online Univ");
                }
            }
            catch (Exception)
            {
                await TV_Universal.Utilidades.ShowDialog(Resx.AppResources.FalloGuardar, Resx.AppResources.remote);
            }
        }

        /// <summary>
        /// Pull counterpart of goBTbackupremote, with the same peer check; on success it also
        /// reloads local data.
        /// </summary>
        private async void goBTbackupremoteGet()
        {         
            try
            {
                await TV_Universal.Utilidades.getLastDevice();

                if (TV_Universal.RedP2P.servidor == null)
                {
                    await TV_Universal.Utilidades.ShowDialog(Resx.AppResources.IncompatibleNubeBackup, Resx.AppResources.remote);
                    return;
                }
                if (await ClientServer.Instance.GetRemoteBackup(TV_Universal.RedP2P.servidor.direccion))
                {
                    // loadTax is set before Actualizar2 reloads the data source, and only then
                    // does actualizarVista redraw the hub; goBTNubeDownload repeats this same
                    // sequence.
                    HubPage.loadTax = true;
                    await TV_Universal.Data.SampleDataSource.Actualizar2();
                    HubPage.actualizarVista();
                    await TV_Universal.Utilidades.ShowDialog(Resx.AppResources.OperacionCorrecta, "TV Online Univ");
                }
                else
                {
                    await TV_Universal.Utilidades.ShowDialog(Resx.AppResources.OperacionFallida, "TV Online Univ");
                }
            }
            catch (Exception)
            {
                await TV_Universal.Utilidades.ShowDialog(Resx.AppResources.FalloGuardar, Resx.AppResources.remote);
            }
        }

        /// <summary>
        /// Runs only when the stored TV days are above zero and leerSTV returns a value; otherwise
        /// it points the user to the store. On success it logs in, starts the HTTP server, fills
        /// the three labels with their prefixes and then shows the box. Errors are ignored, and
        /// CajaTV keeps its previous value.
        /// </summary>
        private async void goBTInitTV()
        {
            if (TV_Universal.Estadisticas.leerDiasTV() > 0 && TV_Universal.Estadisticas.leerSTV() != null)
            {
                try
                {
                    await NubeOneDrive.Instance.login();
                    TV_Universal.RedP2P.ActivarServidorHttp();

                    Email = "email: " + NubeOneDrive.Instance.email;
                    ID1 = "id1: " + NubeOneDrive.Instance.userId;
                    ID2 = "id2: " + TV_Universal.Estadisticas.leerSTV();
                    CajaTV = true;
                }
                catch (Exception)
                {

                }
            }
            else
            {

                TV_Universal.Utilidades.ShowDialog(Resx.AppResources.getDaysTV, Resx.AppResources.Tienda);
            }
        }

        private async void goBTInitNube()
        {
            try
            {
                IsBusy = true;
                // The login result goes through IsNubeInit, which persists it and notifies both
                // bound flags, and is then passed on to the statistics.
                IsNubeInit = await NubeOneDrive.Instance.login();
                TV_Universal.Estadisticas.updateOneDrive(IsNubeInit);

                if (IsNubeInit)
                {
                    await estadoNube();
                }
            }
            catch (Exception)
            {

            }
            // Placed after the try/catch so the busy indicator clears on both success and failure.
            IsBusy = false;
        }

        /// <summary>
        /// DateTimeOffset.MinValue serves as the marker for "no saved state in the cloud" and
        /// yields an empty Fecha; any other value is shown in local time.
        /// </summary>
        private async Task estadoNube()
        {
            var fecha = await NubeOneDrive.Instance.getDateLastState();
            if (fecha != DateTimeOffset.MinValue)
            {
                Fecha = fecha.ToLocalTime().ToString();
            }
            else
            {
                Fecha = string.Empty;
            }
        }

        private async void goBTNubeUpload()
        {
            try
            {
                IsBusy = true;
                var bOk = await NubeOneDrive.Instance.sendLastState();
                // The date is refreshed before the dialog, whatever the outcome, so the label
                // reflects the upload attempt.
                await estadoNube();
                if (bOk)
                {                                        
                    await TV_Universal.Utilidades.ShowDialog(Resx.AppResources.OnedriveSubirExito, "OneDrive");
                }
                else
                {                    
                    await TV_Universal.Utilidades.ShowDialog(Resx.AppResources.OnedriveSubirFallo, "OneDrive");
                }
            }
            catch (Exception)
            {

            }
            IsBusy = false;
        }

        private async void goBTNubeDownload()
        {
            try
            {
                IsBusy = true;
                var bOk = await NubeOneDrive.Instance.getLastState();
                await estadoNube();
                if (bOk)
                {                    
                    HubPage.loadTax = true;
                    await TV_Universal.Data.SampleDataSource.Actualizar2();
                    HubPage.actualizarVista();
                    await TV_Universal.Utilidades.ShowDialog(Resx.AppResources.OperacionCorrecta, "OneDrive");
                }
                else
                {                    
                    await TV_Universal.Utilidades.ShowDialog(Resx.AppResources.OperacionFallida, "OneDrive");
                }
            }
            catch (Exception)
            {

            }
            IsBusy = false;
        }

        /// <summary>
        /// Only clears the persisted login flag; bindings on IsNubeInit and IsNotNubeInit switch
        /// the screen back to the logged-out state.
        /// </summary>
        private void goBTNubeSalir()
        {
            try
            {
                IsBusy = true;
                IsNubeInit = false;
            }
            catch (Exception)
            {

            }
            IsBusy = false;
        }

        private async void goBTNubeSharePublic()
        {
            try
            {
                IsBusy = true;

                // share() returns an identifier that is encrypted with a fixed key and salt,
                // prefixed with the app's tvonlineuniv URI scheme and passed to the system share
                // sheet.
                var id = await NubeOneDrive.Instance.share();

                id = "tvonlineuniv://share/" + TV_Universal.Utilidades.CifrarUrl(id, "YOUR_SHARE_KEY", "YOUR_SHARE_SALT");

                await Xamarin.Essentials.Share.RequestAsync(id);
            }
            catch (Exception)
            {

            }
            IsBusy = false;
        }

        private async void goBTGetSharePass()
        {
            try
            {
                IsBusy = true;

                var id = await NubeOneDrive.Instance.share();

                // Same as goBTNubeSharePublic, except that the encryption key is the user-entered
                // Pass.
                id = "tvonlineuniv://share/" + TV_Universal.Utilidades.CifrarUrl(id, Pass, "YOUR_SHARE_SALT");

                await Xamarin.Essentials.Share.RequestAsync(id);
            }
            catch (Exception)
            {

            }
            IsBusy = false;
        }

        /// <summary>
        /// Called from the Share setter after the new value is saved. The MinValue date means there
        /// is no shared copy. Turning sharing on uploads a copy only if none exists, and turning it
        /// off deletes it only if one exists. Because the method is async void, the setter's change
        /// notification fires before this finishes.
        /// </summary>
        private async void ckeckStatusShare()
        {
            if (Share)
            {
                //si no existe en la nube lo subo por primera vez
                var fech = await NubeOneDrive.Instance.getDateLastStateShare();
                if (fech == DateTimeOffset.MinValue)
                {
                    await NubeOneDrive.Instance.sendLastStateShare();
                }
            }
            else
            {
                //si existe en la nube lo borro al dejar de compartirlo
                var fech = await NubeOneDrive.Instance.getDateLastStateShare();
                if (fech != DateTimeOffset.MinValue)
                {
                    await NubeOneDrive.Instance.deleteStateShare();
                }
            }
        }

        private async void goBTSyncLogos()
        {
            try
            {
                // Bad icon uploads are cleaned locally before syncing, so the sync does not work
                // on those broken entries. A false result and an exception show the same failure
                // dialog.
                IsBusy = true;
                //cleanup de imagenes que están erroneas
                await DatosBBDD.CleanBadUploadsIcons();
                //sincronizacion con el servidor
                var bOk = await NubeOneDrive.Instance.syncIcons();

                if (bOk)
                {
                    await TV_Universal.Utilidades.ShowDialog(Resx.AppResources.NubesyncFotosOk, "OneDrive");
                }
                else
                {
                    await TV_Universal.Utilidades.ShowDialog(Resx.AppResources.NubesyncFotosKo, "OneDrive");
                }
            }
            catch (Exception)
            {
                await TV_Universal.Utilidades.ShowDialog(Resx.AppResources.NubesyncFotosKo, "OneDrive");
            }
            
            IsBusy = false;

        }


        public string Email
        {
            get
            {
                return email;
            }
            set
            {
                email = value;
                OnPropertyChanged("Email");
            }
        }

        public string ID1
        {
            get
            {
                return id1;
            }
            set
            {
                id1 = value;
                OnPropertyChanged("ID1");
            }
        }

        public string ID2
        {
            get
            {
                return id2;
            }
            set
            {
                id2 = value;
                OnPropertyChanged("ID2");
            }
        }

        public bool CajaTV
        {
            get
            {
                return cajatv;
            }
            set
            {
                cajatv = value;
                OnPropertyChanged("CajaTV");
            }
        }

        public string Fecha
        {
            get
            {
                return fecha;
            }
            set
            {
                fecha = value;
                OnPropertyChanged("Fecha");
            }
        }

        public string Pass
        {
            get
            {
                return pass;
            }
            set
            {
                pass = value;
                OnPropertyChanged("Pass");
            }
        }

        /// <summary>
        /// Stored in Helpers.Settings; the setter saves the value, starts the cloud share check and
        /// then notifies.
        /// </summary>
        public bool Share
        {
            get
            {
                return Helpers.Settings.ShareByOneDrive;
            }
            set
            {
                Helpers.Settings.ShareByOneDrive = value;
                ckeckStatusShare();
                OnPropertyChanged("Share");
            }
        }

        public bool CajaPass
        {
            get
            {
                return cajapass;
            }
            set
            {
                cajapass = value;
                OnPropertyChanged("CajaPass");
            }
        }

        /// <summary>
        /// Persisted in Helpers.Settings; the setter also notifies IsNotNubeInit, because that
        /// property is derived from this one and has no setter of its own.
        /// </summary>
        public bool IsNubeInit
        {
            get
            {
                return Helpers.Settings.onedrivelogin;
            }
            set
            {
                Helpers.Settings.onedrivelogin = value;
                OnPropertyChanged("IsNubeInit");
                OnPropertyChanged("IsNotNubeInit");
            }
        }

        public bool IsNotNubeInit
        {
            get
            {
                return (!IsNubeInit);
            }
        }

        /// <summary>
        /// Get-only and assigned once in the constructor.
        /// </summary>
        public ICommand BTbackupremote { get; }
        public ICommand BTbackupremoteGet { get; }
        public ICommand BTInitTV { get; }
        public ICommand BTInitNube { get; }
        public ICommand BTNubeUpload { get; }
        public ICommand BTNubeDownload { get; }
        public ICommand BTNubeSalir { get; }
        public ICommand BTNubeSharePublic { get; }
        public ICommand BTNubeSharePass { get; }
        public ICommand BTGetSharePass { get; }
        public ICommand BTSyncLogos { get; }

    }
}
