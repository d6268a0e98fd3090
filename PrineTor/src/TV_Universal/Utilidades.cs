using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PrineTor;
using PrineTor.Helpers;
using PrineTor.MusicUniv.Models;
using PrineTor.Resx;
using TVOnlinePlatform.DataModel;
using Xamarin.DataModel;
using Xamarin.Forms;

namespace TV_Universal
{
    /// <summary>
    /// Utilidades de la app: dialogos, fechas (segundos desde 1970, UTC), base64, enlaces cifrados y llamadas al servidor de la app.
    /// </summary>
    internal static class Utilidades
    {
        internal static readonly HttpClient clienteWeb = new HttpClient();
        private static readonly DateTime inicioEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private static readonly Random aleatorio = new Random();

        /// <summary>Acceso a la guia concedido por la licencia de EPG (se gasta al abrir la guia).</summary>
        public static bool AccesoEPG;

        /// <summary>Se lanza cuando cambia lo que muestra la tienda.</summary>
        public static event EventHandler refreshStore;

        #region Dialogos

        public static Task<bool> ShowDialog(string dialogo, string titulo)
        {
            return ShowDialog(dialogo, titulo, null, AppResources.OK);
        }

        /// <summary>
        /// Muestra un aviso en el hilo principal; con aceptar devuelve si se ha aceptado.
        /// </summary>
        public static Task<bool> ShowDialog(string dialogo, string titulo, string aceptar, string cancelar)
        {
            TaskCompletionSource<bool> respuesta = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    Page pagina = Application.Current.MainPage;
                    if (aceptar == null)
                    {
                        await pagina.DisplayAlert(titulo, dialogo, cancelar);
                        respuesta.SetResult(true);
                    }
                    else
                    {
                        respuesta.SetResult(await pagina.DisplayAlert(titulo, dialogo, aceptar, cancelar));
                    }
                }
                catch (Exception e)
                {
                    respuesta.SetException(e);
                }
            });
            return respuesta.Task;
        }

        public static void crearTostada(string texto)
        {
            DependencyService.Get<IToast>().Mostrar(texto);
        }

        #endregion

        #region Fechas

        public static long ToEpochTime(DateTimeOffset fecha)
        {
            return fecha.ToUnixTimeSeconds();
        }

        public static long ToEpochTime(DateTime fecha)
        {
            if (fecha.Kind == DateTimeKind.Local)
            {
                fecha = fecha.ToUniversalTime();
            }
            return (long)(fecha - inicioEpoch).TotalSeconds;
        }

        /// <summary>Hora local de un instante en segundos desde 1970.</summary>
        public static DateTime CalcularHora(long epoch)
        {
            return DateTimeOffset.FromUnixTimeSeconds(epoch).LocalDateTime;
        }

        /// <summary>Segundos desde 1970 de una hora local.</summary>
        public static long CalcularHora(DateTime fecha)
        {
            return new DateTimeOffset(fecha).ToUnixTimeSeconds();
        }

        public static DateTime ToDateTimeFromEpoch(long epoch)
        {
            return inicioEpoch.AddSeconds(epoch);
        }

        public static DateTimeOffset ToDateTimeOffsetFromEpoch(long epoch)
        {
            return DateTimeOffset.FromUnixTimeSeconds(epoch);
        }

        /// <summary>Una duracion en segundos como hora del dia (Hour y Minute son las horas y minutos que dura).</summary>
        public static DateTime UnixToDateTime(long segundos)
        {
            return inicioEpoch.AddSeconds(segundos);
        }

        #endregion

        #region Textos

        public static string Base64Encode(string t)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(t));
        }

        public static string Base64Decode(string t)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(t));
        }

        /// <summary>Decodifica el texto si es base64; si no, lo devuelve tal cual.</summary>
        public static string Base64DecodeForce(string t)
        {
            try
            {
                return Base64Decode(t);
            }
            catch (FormatException)
            {
                return t;
            }
        }

        public static string RandomString(int n)
        {
            const string letras = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            return new string(Enumerable.Range(0, n).Select(i => letras[aleatorio.Next(letras.Length)]).ToArray());
        }

        /// <summary>Cifra una direccion para un enlace tvonlineuniv://share/ (base64 apto para url).</summary>
        public static string CifrarUrl(string url, string pass, string salt)
        {
            return Convert.ToBase64String(EncryptionHelper.Encrypt(url, pass, salt)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        /// <summary>Descifra un enlace de CifrarUrl; con otra contraseña lanza una excepcion.</summary>
        public static string DesCifrarUrl(string url, string pass, string salt)
        {
            string base64 = url.Replace('-', '+').Replace('_', '/');
            base64 = base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '=');
            return EncryptionHelper.Decrypt(Convert.FromBase64String(base64), pass, salt);
        }

        #endregion

        #region Servidor

        /// <summary>Envia un formulario (post ya codificado) y devuelve la respuesta; si el servidor lo rechaza lanza HttpRequestException.</summary>
        public static async Task<string> WebPost(string post, Uri url)
        {
            HttpResponseMessage respuesta = await clienteWeb.PostAsync(url, new StringContent(post, Encoding.UTF8, "application/x-www-form-urlencoded")).ConfigureAwait(false);
            respuesta.EnsureSuccessStatusCode();
            return await respuesta.Content.ReadAsStringAsync().ConfigureAwait(false);
        }

        /// <summary>Pide al servidor de EPG los programas de hoy y de mañana (cada dia por el instante en que empieza aqui).</summary>
        public static Task<string> WebPostListaCanales()
        {
            DateTime hoy = DateTime.Today;
            string post = "fecha=" + CalcularHora(hoy) + "&fecha=" + CalcularHora(hoy.AddDays(1));
            return WebPost(post, new Uri(Estadisticas.leerServerEPG() + "?v=" + DatosBBDD.getVersion()));
        }

        /// <summary>Pide al servidor de EPG el detalle del programa del canal que empieza en start.</summary>
        public static Task<string> WebPostDetalleCanalEPG(string canal, string start)
        {
            DateTime dia = CalcularHora(Convert.ToInt64(start)).Date;
            string post = "canal=" + Uri.EscapeDataString(canal) + "&hora=" + start + "&fecha=" + CalcularHora(dia);
            return WebPost(post, new Uri(Estadisticas.leerServerEPG() + "?v=" + DatosBBDD.getVersion()));
        }

        /// <summary>Envia un cupon (en base64) al servidor; responde con la promocion en XML.</summary>
        public static Task<string> WebPostPromo(string datos, Uri url)
        {
            return WebPost("promo=" + Uri.EscapeDataString(datos), url);
        }

        public static Task<string> WebPostNeuronal(Uri url)
        {
            return WebPost("", url);
        }

        /// <summary>Descarga lo compartido en la direccion; null si no se puede.</summary>
        public static async Task<string> WebShareOneDrive(string url)
        {
            try
            {
                //el enlace compartido se pide a la direccion de OneDrive de los ajustes
                return await clienteWeb.GetStringAsync(Settings.UrlGraph + url.Substring(url.IndexOf("/shares/")) + "/content").ConfigureAwait(false);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static Task WebAddLicencia(CuentaUsuario c)
        {
            return WebLicencia("add", c);
        }

        public static Task WebDelLicencia(CuentaUsuario c)
        {
            return WebLicencia("del", c);
        }

        public static Task WebUpdateLicencia(CuentaUsuario c)
        {
            return WebLicencia("update", c);
        }

        public static Task WebCleanData(CuentaUsuario c)
        {
            return WebLicencia("clean", c);
        }

        /// <summary>Envia la licencia en JSON a la ruta licencias/ACCION del servidor; si la rechaza lanza HttpRequestException.</summary>
        private static async Task WebLicencia(string accion, CuentaUsuario c)
        {
            Uri url = await DatosBBDD.UrlServidor("licencias/" + accion).ConfigureAwait(false);
            HttpResponseMessage respuesta = await clienteWeb.PostAsync(url, new StringContent(JsonConvert.SerializeObject(c), Encoding.UTF8, "application/json")).ConfigureAwait(false);
            respuesta.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// Fecha (segundos desde 1970) de la lista publica del servidor: -1 si es la ya descargada, 0 si no se sabe.
        /// </summary>
        public static async Task<long> ShouldSyncPublic()
        {
            try
            {
                Uri url = await DatosBBDD.UrlServidor("appTV/fecha").ConfigureAwait(false);
                long fecha = Convert.ToInt64(await clienteWeb.GetStringAsync(url).ConfigureAwait(false));
                return fecha == Settings.LastUpdateDB ? -1 : fecha;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>Envia un video a la TV web identificada por idweb.</summary>
        public static async void enviarVideo(string idweb, string url)
        {
            try
            {
                await WebPost("id=" + Uri.EscapeDataString(idweb) + "&url=" + Uri.EscapeDataString(url), await DatosBBDD.UrlServidor("webtv/"));
            }
            catch (Exception)
            {
                await ShowDialog(AppResources.servicionodisponiblewebtv, "");
            }
        }

        #endregion

        #region Dispositivo remoto

        /// <summary>Recuerda el dispositivo remoto elegido (RedP2P.servidor) y el id de la TV web.</summary>
        public static void setLastDevice()
        {
            if (RedP2P.servidor != null)
            {
                Settings.RecordarUltimoRemotoN = RedP2P.servidor.NombreDispositivo;
                Settings.RecordarUltimoRemotoD = RedP2P.servidor.direccion;
                Settings.RecordarUltimoRemotoWeb = gestionweb.Instancia.ID();
                _ = DatosBBDD.addDispositivo(RedP2P.servidor.NombreDispositivo);
            }
        }

        /// <summary>Si no hay dispositivo remoto elegido, vuelve al ultimo recordado (con RecordarUltimoRemoto).</summary>
        public static Task getLastDevice()
        {
            if (RedP2P.servidor == null && Settings.RecordarUltimoRemoto && Settings.RecordarUltimoRemotoN != null)
            {
                RedP2P.servidor = new mensajeAnuncio { NombreDispositivo = Settings.RecordarUltimoRemotoN, direccion = Settings.RecordarUltimoRemotoD };
                gestionweb.Instancia.AjustarID(Settings.RecordarUltimoRemotoWeb);
            }
            return Task.CompletedTask;
        }

        #endregion

        #region EPG y tienda

        /// <summary>
        /// Acceso a la guia segun la licencia de EPG; si la licencia ha caducado la quita y avisa a la tienda.
        /// </summary>
        public static void GestionEPGPago()
        {
            DateTimeOffset pagado = Estadisticas.leerEPGPagados();
            AccesoEPG = pagado > DateTimeOffset.Now;
            if (!AccesoEPG && pagado != DateTimeOffset.MinValue)
            {
                Estadisticas.updateEPGPagados(DateTimeOffset.MinValue);
                refreshStore?.Invoke(null, EventArgs.Empty);
            }
        }

        /// <summary>Si hay licencia sin anuncios en vigor.</summary>
        public static bool consultaEstadoAnuncios()
        {
            return Estadisticas.leerAnunciosPagados() > DateTimeOffset.Now;
        }

        /// <summary>A la hora indicada vuelve a comprobar la guia (se descarga de nuevo si tiene mas de un dia).</summary>
        public static async void TimerEPG(DateTime cuando)
        {
            try
            {
                TimeSpan espera = cuando.ToUniversalTime() - DateTime.UtcNow;
                if (espera > TimeSpan.Zero)
                {
                    await Task.Delay(espera);
                }
                await DatosBBDD.ActualizarBBDDEPG();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>Pregunta y añade el programa (EPGCanal) al calendario.</summary>
        public static async void addRecordatorio(object epgCanal, string titulo)
        {
            EPGCanal programa = (EPGCanal)epgCanal;
            if (await ShowDialog(programa.NombrePrograma + " " + programa.Fecha + " " + programa.Hora, AppResources.btaddcalendar, AppResources.OK, AppResources.Cancelar))
            {
                try
                {
                    DependencyService.Get<IFile>().crearCitaCalendario(programa.NombrePrograma, titulo, programa.Fecha, programa.Hora);
                }
                catch (Exception)
                {
                    await ShowDialog(AppResources.errorCalendario, titulo);
                }
            }
        }

        /// <summary>Nombres de guia que se pueden asignar a un canal: los de la lista publica y los de las guias externas.</summary>
        public static async Task<List<string>> ListaCanalesHub()
        {
            List<string> lista = (await DatosBBDD.LeerEPGLista(true)).Select(x => x.EPG).ToList();
            lista.AddRange((await DatosBBDD.getListaEPGExternCompleto()).Select(x => x.NombreCanal));
            return lista.Distinct().ToList();
        }

        #endregion
    }
}
