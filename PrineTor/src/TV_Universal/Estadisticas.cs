using System;
using System.Globalization;
using System.Threading.Tasks;
using PrineTor.Helpers;
using Xamarin.Essentials;

namespace TV_Universal
{
    /// <summary>
    /// Lectura y escritura de los valores guardados de la app (PrineTor.Helpers.Settings) y las comprobaciones
    /// de dias de EPG, cuota de anuncios y actualizacion de listas. Las fechas se guardan como ticks UTC (0 = sin fecha).
    /// </summary>
    public static class Estadisticas
    {
        private static DateTimeOffset aFecha(long ticks)
        {
            if (ticks <= 0)
            {
                return DateTimeOffset.MinValue;
            }
            return new DateTimeOffset(ticks, TimeSpan.Zero).ToLocalTime();
        }

        #region Conexion, voz y version

        public static Task<bool> internet()
        {
            return Task.FromResult(Connectivity.NetworkAccess == NetworkAccess.Internet);
        }

        public static void Hablar(string texto)
        {
            if (Settings.Hablar)
            {
                TextToSpeech.SpeakAsync(texto);
            }
        }

        public static string getVersionApp()
        {
            Version version = typeof(Estadisticas).Assembly.GetName().Version;
            return version != null ? version.ToString() : string.Empty;
        }

        #endregion

        #region Privacidad, control remoto y pantalla

        public static bool leerPrivacidad()
        {
            return Settings.Privacidad;
        }

        public static void updatePrivacidad(bool valor)
        {
            Settings.Privacidad = valor;
        }

        public static bool leerControlRemoto()
        {
            return Settings.controlRemoto;
        }

        public static void updateRecordarUltimoRemotoN(string nombre)
        {
            Settings.RecordarUltimoRemotoN = nombre;
        }

        public static int leerZoomPlay()
        {
            return Settings.ModoZoom;
        }

        public static void updateZoomPlay(int modo)
        {
            Settings.ModoZoom = modo;
        }

        public static bool leerEstirarPantallaCompleta()
        {
            return Settings.EstirarPantallaCompleta;
        }

        public static void updateEstirarPantallaCompleta(bool valor)
        {
            Settings.EstirarPantallaCompleta = valor;
        }

        #endregion

        #region OneDrive

        public static bool leerOneDrive()
        {
            return Settings.onedrivelogin;
        }

        public static void updateOneDrive(bool login)
        {
            Settings.onedrivelogin = login;
            if (login)
            {
                Settings.TiempoOnedrive = DateTimeOffset.UtcNow.UtcTicks;
            }
        }

        public static bool leerShareByOneDrive()
        {
            return Settings.ShareByOneDrive;
        }

        #endregion

        #region Listas y DVB-I

        /// <summary>
        /// Indica si toca actualizar las listas: nunca actualizadas (o marcadas con -1 tras un fallo) o hace mas de un dia.
        /// Si toca, apunta la fecha de hoy como ultima actualizacion.
        /// </summary>
        public static bool ComprobarActualizarLista()
        {
            long ultima = Settings.Fecha;
            if (ultima > 0 && (DateTimeOffset.UtcNow - aFecha(ultima)).TotalDays <= 1)
            {
                return false;
            }
            Settings.Fecha = DateTimeOffset.UtcNow.UtcTicks;
            return true;
        }

        public static void updateUltimaFecha(long fecha)
        {
            Settings.Fecha = fecha;
        }

        public static void setLastUpdateDB(long valor)
        {
            Settings.LastUpdateDB = valor;
        }

        public static bool getEditListFileM3U()
        {
            return Settings.EditListFileM3U;
        }

        public static string getServerDVBI()
        {
            return Settings.ServerDVBI;
        }

        public static void setServerDVBI(string servidor)
        {
            Settings.ServerDVBI = servidor;
        }

        public static bool getIsDVBIActive()
        {
            return Settings.IsDVBIActive;
        }

        public static void setIsDVBIActive(bool valor)
        {
            Settings.IsDVBIActive = valor;
        }

        #endregion

        #region EPG

        public static string leerServerEPG()
        {
            return Settings.ServerEPG;
        }

        public static DateTimeOffset getFechaServerEPG()
        {
            return aFecha(Settings.FechaServerEPG);
        }

        public static void updateFechaServerEPG(DateTimeOffset fecha)
        {
            Settings.FechaServerEPG = fecha.UtcTicks;
        }

        public static void updateFechaEPG(DateTime fecha)
        {
            Settings.FechaEPG = fecha.Ticks;
        }

        public static int leerDiasEPG()
        {
            return Settings.dias_epg;
        }

        public static void addDiasEPG(int dias)
        {
            if (dias > 0)
            {
                Settings.dias_epg = Settings.dias_epg + dias;
            }
        }

        /// <summary>
        /// Acceso a la guia detallada: con licencia de EPG en vigor, o gastando un dia de EPG por cada dia de uso
        /// (el dia ya gastado hoy sigue valiendo hasta mañana). Sin licencia ni dias, no hay acceso.
        /// </summary>
        public static bool diasEPG()
        {
            if (leerEPGPagados() > DateTimeOffset.Now)
            {
                return true;
            }
            long diaHoy = DateTime.Today.Ticks;
            if (Settings.UltimoDiaEPG == diaHoy)
            {
                return true;
            }
            int dias = Settings.dias_epg;
            if (dias > 0)
            {
                Settings.dias_epg = dias - 1;
                Settings.UltimoDiaEPG = diaHoy;
                Settings.ContAvisoEPGdias = 0;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Aviso de EPG caducado: cuenta las veces que se llega sin dias y avisa cuando la cuenta pasa de
        /// NotificarAvisoEPGdias (0 = avisar siempre), volviendo a empezar la cuenta.
        /// </summary>
        public static bool leerNotificarAvisoEPGdias()
        {
            int contador = Settings.ContAvisoEPGdias + 1;
            if (contador > Settings.NotificarAvisoEPGdias)
            {
                Settings.ContAvisoEPGdias = 0;
                return true;
            }
            Settings.ContAvisoEPGdias = contador;
            return false;
        }

        #endregion

        #region Licencias, anuncios y Smart TV

        public static DateTimeOffset leerEPGPagados()
        {
            return aFecha(Settings.EPGPagados);
        }

        public static void updateEPGPagados(DateTimeOffset fecha)
        {
            Settings.EPGPagados = fecha.UtcTicks;
        }

        public static DateTimeOffset leerAnunciosPagados()
        {
            return aFecha(Settings.AnunciosPagados);
        }

        public static void updateAnunciosPagados(DateTimeOffset fecha)
        {
            Settings.AnunciosPagados = fecha.UtcTicks;
        }

        /// <summary>
        /// Cuota de un anuncio al dia: devuelve true solo la primera vez de cada dia y la deja gastada.
        /// </summary>
        public static bool cuotadiaAnuncio()
        {
            string diaHoy = DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            if (diaHoy.Equals(Settings.diaAnuncio))
            {
                return false;
            }
            Settings.diaAnuncio = diaHoy;
            return true;
        }

        public static int leerDiasTV()
        {
            return Settings.dias_tv;
        }

        public static int leerContador2()
        {
            return Settings.contadorAdsTV;
        }

        public static int getAdsDiasSmartTV()
        {
            return Settings.AdsDiasSmartTV;
        }

        public static string leerSTV()
        {
            return Settings.STV;
        }

        public static void updateSTV(string valor)
        {
            Settings.STV = valor;
        }

        #endregion
    }
}
