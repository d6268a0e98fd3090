/*
 * Exposes each saved app option as a typed static property over the key-value store returned by
 * CrossSettings.Current. Every getter calls GetValueOrDefault with a fixed string key and a
 * fallback value, so a key that was never written yields that fallback. Every setter calls
 * AddOrUpdateValue with the same key, so the next read returns the new value. The class caches
 * nothing: each access goes through AppSettings to the store, which is the only state callers
 * share. No call order is required, but the key string and value type used by each getter must
 * match those used by its setter.
 */
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace PrineTor.Helpers
{
    /// <summary>
    /// This is the Settings static class that can be used in your Core solution or in any
    /// of your client applications. All settings are laid out the same exact way with getters
    /// and setters. 
    /// </summary>
    public static class Settings
    {

        /// <summary>
        /// Fetches CrossSettings.Current on every use instead of keeping it in a field, so every
        /// property works against whatever store instance the plugin hands out at that moment.
        /// </summary>
        private static ISettings AppSettings
        {
            get
            {
                return CrossSettings.Current;
            }
        }

        #region Setting Constants


        /// <summary>
        /// This pattern repeats for most settings: a const holds the stored key and a static
        /// readonly field holds the fallback returned while the key is absent. Renaming a property
        /// is harmless, but editing a key string leaves earlier saved values under the old name, so
        /// reads fall back to the default.
        /// </summary>
        private const string EstadisticasKey = "estadisticas";
        /// <summary>
        /// A fallback of true makes the option read as on until a caller stores false.
        /// </summary>
        private static readonly bool EstadisticaDefault = true;
        public static bool Estadisticas
        {
            get
            {
                // The type of the default, here bool, decides how the entry is read, which keeps
                // it in step with the bool the setter writes.
                return AppSettings.GetValueOrDefault(EstadisticasKey, EstadisticaDefault);
            }
            set
            {
                // This class has no separate save step; this call is the only write, and the
                // getter above reads back whatever it last stored.
                AppSettings.AddOrUpdateValue(EstadisticasKey, value);
            }
        }

        private const string calidadKey = "calidad";
        private static readonly bool calidadDefault = true;
        public static bool Calidad
        {
            get
            {
                return AppSettings.GetValueOrDefault(calidadKey, calidadDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(calidadKey, value);
            }
        }

        private const string hablarKey = "hablar";
        /// <summary>
        /// Off by default: reads return false until true is stored.
        /// </summary>
        private static readonly bool hablarDefault = false;
        public static bool Hablar
        {
            get
            {
                return AppSettings.GetValueOrDefault(hablarKey, hablarDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(hablarKey, value);
            }
        }

        private const string conexionKey = "conexion";
        /// <summary>
        /// On by default, unlike ConexionAviso just below, which starts off.
        /// </summary>
        private static readonly bool conexionDefault = true;
        public static bool Conexion
        {
            get
            {
                return AppSettings.GetValueOrDefault(conexionKey, conexionDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(conexionKey, value);
            }
        }

        private const string conexionAvisoKey = "conexionAviso";
        private static readonly bool conexionAvisoDefault = false;
        public static bool ConexionAviso
        {
            get
            {
                return AppSettings.GetValueOrDefault(conexionAvisoKey, conexionAvisoDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(conexionAvisoKey, value);
            }
        }

        private const string fechaKey = "fecha";
        /// <summary>
        /// Long entries default to 0, so a reader cannot tell a key that was never stored from a
        /// stored 0; code that needs that difference has to treat 0 as unset.
        /// </summary>
        private static readonly long fechaDefault = 0;
        public static long Fecha
        {
            get
            {
                return AppSettings.GetValueOrDefault(fechaKey, fechaDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(fechaKey, value);
            }
        }

        /// <summary>
        /// The key differs from "fecha" and from "fechaEPG" further down, so these similarly named
        /// long values are stored and read independently.
        /// </summary>
        private const string fechaserverEPGKey = "fechaserverEPG";
        private static readonly long fechaserverEPGDefault = 0;

        public static long FechaServerEPG
        {
            get
            {
                return AppSettings.GetValueOrDefault(fechaserverEPGKey, fechaserverEPGDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(fechaserverEPGKey, value);
            }
        }

        private const string versionKey = "version";
        /// <summary>
        /// The fallback is an empty string, so Version returns "" rather than null when unset,
        /// unlike ServerEPG and ServidorApp, whose fallback is null.
        /// </summary>
        private static readonly string versionDefault = string.Empty;
        public static string Version
        {
            get
            {
                return AppSettings.GetValueOrDefault(versionKey, versionDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(versionKey, value);
            }
        }

        private const string bateriaKey = "bateria";
        /// <summary>
        /// Off until stored; the value is an ordinary bool with no side effects in this class.
        /// </summary>
        private static readonly bool bateriaDefault = false;
        public static bool Bateria
        {
            get
            {
                return AppSettings.GetValueOrDefault(bateriaKey, bateriaDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(bateriaKey, value);
            }
        }

        private const string posDeviceKey = "posDevice";
        private static readonly bool posDeviceDefault = false;
        public static bool posDevice
        {
            get
            {
                return AppSettings.GetValueOrDefault(posDeviceKey, posDeviceDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(posDeviceKey, value);
            }
        }

        private const string sincronizacionKey = "sincronizacion";
        /// <summary>
        /// On by default; reads return true until false is stored.
        /// </summary>
        private static readonly bool sincronizacionDefault = true;
        public static bool Sincronizacion
        {
            get
            {
                return AppSettings.GetValueOrDefault(sincronizacionKey, sincronizacionDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(sincronizacionKey, value);
            }
        }

        private const string AutoPosicionamientoKey = "AutoPosicionamiento";
        /// <summary>
        /// On by default, like Sincronizacion above.
        /// </summary>
        private static readonly bool AutoPosicionamientoDefault = true;
        public static bool AutoPosicionamiento
        {
            get
            {
                return AppSettings.GetValueOrDefault(AutoPosicionamientoKey, AutoPosicionamientoDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(AutoPosicionamientoKey, value);
            }
        }

        private const string ServerEPGKey = "ServerEPG";
        /// <summary>
        /// The fallback is null, so ServerEPG returns null until a value is written, and callers
        /// that build addresses from it need a null check first.
        /// </summary>
        private static readonly string ServerEPGDefault = null;
 
        public static string ServerEPG
        {
            get
            {
                return AppSettings.GetValueOrDefault(ServerEPGKey, ServerEPGDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(ServerEPGKey, value);
            }
        }

        private const string ServidorAppKey = "ServidorApp";
        /// <summary>
        /// Same null fallback as ServerEPG: any read before the first assignment yields null rather
        /// than an address.
        /// </summary>
        private static readonly string ServidorAppDefault = null;

        public static string ServidorApp//Direccion base del servidor de la app (listas publicas, EPG, logos, tienda); InicializarApp la guarda en Servidores
        {
            get
            {
                return AppSettings.GetValueOrDefault(ServidorAppKey, ServidorAppDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(ServidorAppKey, value);
            }
        }

        /// <summary>
        /// From here on several properties pass the key as an inline literal instead of a const, so
        /// the getter's and setter's literals must be edited together or reads and writes end up
        /// under different keys. This one falls back to "", while NuevaNoticia below falls back to
        /// null.
        /// </summary>
        public static string ServerLogs
        {
            get
            {
                return AppSettings.GetValueOrDefault("ServerLogs", "");
            }
            set
            {
                AppSettings.AddOrUpdateValue("ServerLogs", value);
            }
        }

        public static string NuevaNoticia
        {
            get
            {
                // The cast gives the null fallback a string type, which selects the string read;
                // without it the null would carry no type to choose by.
                return AppSettings.GetValueOrDefault("NuevaNoticia", (string)null);
            }
            set
            {
                AppSettings.AddOrUpdateValue("NuevaNoticia", value);
            }
        }

        private const string fechaEPGKey = "fechaEPG";
        /// <summary>
        /// Zero when unset, like fecha and fechaserverEPG, but stored under its own key.
        /// </summary>
        private static readonly long fechaEPGDefault = 0;
        public static long FechaEPG
        {
            get
            {
                return AppSettings.GetValueOrDefault(fechaEPGKey, fechaEPGDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(fechaEPGKey, value);
            }
        }

        private const string dias_epgKey = "dias_epg";
        /// <summary>
        /// The fallback is 7, so a fresh install reads 7 rather than 0. The setter accepts any int,
        /// including zero or negative values, with no range check.
        /// </summary>
        private static readonly int dias_epgDefault = 7;
        public static int dias_epg
        {
            get
            {
                return AppSettings.GetValueOrDefault(dias_epgKey, dias_epgDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(dias_epgKey, value);
            }
        }

        private const string UltimoDiaEPGKey = "UltimoDiaEPG";
        /// <summary>
        /// Long fallback of 0; as with the other dates here, 0 is also what a reader sees before
        /// any value is stored.
        /// </summary>
        private static readonly long UltimoDiaEPGDefault = 0;
        public static long UltimoDiaEPG
        {
            get
            {
                return AppSettings.GetValueOrDefault(UltimoDiaEPGKey, UltimoDiaEPGDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(UltimoDiaEPGKey, value);
            }
        }

        private const string shakeKey = "shake";
        /// <summary>
        /// On by default; it is a plain stored bool.
        /// </summary>
        private static readonly bool shakeDefault = true;
        public static bool Shake
        {
            get
            {
                return AppSettings.GetValueOrDefault(shakeKey, shakeDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(shakeKey, value);
            }
        }

        private const string rtmplistaKey = "rtmplista";
        /// <summary>
        /// The property name and the key string are the same, and the option starts enabled.
        /// </summary>
        private static readonly bool rtmplistaDefault = true;
        public static bool rtmplista
        {
            get
            {
                return AppSettings.GetValueOrDefault(rtmplistaKey, rtmplistaDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(rtmplistaKey, value);
            }
        }

        private const string diaAnuncioKey = "diaAnuncio";
        /// <summary>
        /// Empty-string fallback, so string operations on the result work without a null check
        /// before the first write.
        /// </summary>
        private static readonly string diaAnuncioDefault = string.Empty;
        public static string diaAnuncio
        {
            get
            {
                return AppSettings.GetValueOrDefault(diaAnuncioKey, diaAnuncioDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(diaAnuncioKey, value);
            }
        }

        private const string temaKey = "tema";
        /// <summary>
        /// Int fallback 0; no bounds check is applied, so any int assigned is read back unchanged.
        /// </summary>
        private static readonly int temaDefault = 0;
        public static int tema
        {
            get
            {
                return AppSettings.GetValueOrDefault(temaKey, temaDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(temaKey, value);
            }
        }

        private const string storeKey = "store";
        /// <summary>
        /// Off until stored.
        /// </summary>
        private static readonly bool storeDefault = false;
        public static bool store
        {
            get
            {
                return AppSettings.GetValueOrDefault(storeKey, storeDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(storeKey, value);
            }
        }

        private const string PosPIPKey = "PosPIP";
        /// <summary>
        /// Int fallback 0; like tema, the setter stores any int without validation.
        /// </summary>
        private static readonly int PosPIPDefault = 0;
        public static int PosPIP
        {
            get
            {
                return AppSettings.GetValueOrDefault(PosPIPKey, PosPIPDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(PosPIPKey, value);
            }
        }

        private const string soundBackgroundKey = "soundBackground";
        /// <summary>
        /// Off until enabled.
        /// </summary>
        private static readonly bool soundBackgroundDefault = false;
        public static bool soundBackground
        {
            get
            {
                return AppSettings.GetValueOrDefault(soundBackgroundKey, soundBackgroundDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(soundBackgroundKey, value);
            }
        }

        private const string descargaLogosKey = "descargaLogos";
        /// <summary>
        /// Off by default; this key is separate from DefaultLogo further down, and nothing here
        /// keeps the two consistent.
        /// </summary>
        private static readonly bool descargaLogosDefault = false;
        public static bool descargaLogos
        {
            get
            {
                return AppSettings.GetValueOrDefault(descargaLogosKey, descargaLogosDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(descargaLogosKey, value);
            }
        }

        private const string AvisoErrorSQLiteKey = "AvisoErrorSQLite";
        /// <summary>
        /// Off until stored; it is a flag the caller sets and clears itself.
        /// </summary>
        private static readonly bool AvisoErrorSQLiteDefault = false;
        public static bool AvisoErrorSQLite
        {
            get
            {
                return AppSettings.GetValueOrDefault(AvisoErrorSQLiteKey, AvisoErrorSQLiteDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(AvisoErrorSQLiteKey, value);
            }
        }


        private const string ModoZoomKey = "ModoZoom";
        /// <summary>
        /// Int fallback 0, with no range limits applied by the setter.
        /// </summary>
        private static readonly int ModoZoomDefault = 0;
        public static int ModoZoom
        {
            get
            {
                return AppSettings.GetValueOrDefault(ModoZoomKey, ModoZoomDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(ModoZoomKey, value);
            }
        }

        private const string ModoRadioKey = "ModoRadio";
        /// <summary>
        /// On by default, unlike most display flags in this class.
        /// </summary>
        private static readonly bool ModoRadioDefault = true;
        public static bool ModoRadio
        {
            get
            {
                return AppSettings.GetValueOrDefault(ModoRadioKey, ModoRadioDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(ModoRadioKey, value);
            }
        }

        /// <summary>
        /// The stored key is "PantallaCompleta", not the property name, so renaming startFullScreen
        /// keeps existing values, while changing this string would lose them.
        /// </summary>
        private const string startFullScreenKey = "PantallaCompleta";
        private static readonly bool startFullScreenDefault = false;
        public static bool startFullScreen
        {
            get
            {
                return AppSettings.GetValueOrDefault(startFullScreenKey, startFullScreenDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(startFullScreenKey, value);
            }
        }

        /// <summary>
        /// The key "ControlRemoto" differs in case from both the const name and the property; only
        /// the string value decides where the entry is stored.
        /// </summary>
        private const string controlremotoKey = "ControlRemoto";
        private static readonly bool controlremotoDefault = false;
        public static bool controlRemoto
        {
            get
            {
                return AppSettings.GetValueOrDefault(controlremotoKey, controlremotoDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(controlremotoKey, value);
            }
        }

        private const string accesoListaPublicaKey = "accesoListaPublica";
        /// <summary>
        /// On by default, so the access the property note describes is allowed until it is
        /// explicitly turned off.
        /// </summary>
        private static readonly bool accesoListaPublicaDefault = true;
        public static bool accesoListaPublica//Si es True la app en tv podra añadiar otra lista usando la url
        {
            get
            {
                return AppSettings.GetValueOrDefault(accesoListaPublicaKey, accesoListaPublicaDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(accesoListaPublicaKey, value);
            }
        }

        /// <summary>
        /// No readonly default field here; the getter supplies a typed null inline, so WebTV
        /// returns null when unset.
        /// </summary>
        private const string WebTVKey = "WebTV";
        public static string WebTV
        {
            get
            {
                return AppSettings.GetValueOrDefault(WebTVKey, (string)null);
            }
            set
            {
                AppSettings.AddOrUpdateValue(WebTVKey, value);
            }
        }

        private const string VisibilidadAutomaticaPublicosKey = "VisibilidadAutomaticaPublicos";
        /// <summary>
        /// On by default; the hiding behaviour in the property note is active until false is
        /// stored.
        /// </summary>
        private static readonly bool VisibilidadAutomaticaPublicosDefault = true;
        public static bool VisibilidadAutomaticaPublicos//Si una lista url no se puede acceder se ocultara la lista
        {
            get
            {
                return AppSettings.GetValueOrDefault(VisibilidadAutomaticaPublicosKey, VisibilidadAutomaticaPublicosDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(VisibilidadAutomaticaPublicosKey, value);
            }
        }

	
		private const string ContAvisoEPGdiasKey = "ContAvisoEPGdias";
        /// <summary>
        /// This class has no increment method, so a caller changes the counter by reading the
        /// property, adjusting the number and assigning it back. The fallback is 0.
        /// </summary>
        private static readonly int ContAvisoEPGdiasDefault = 0;
        public static int ContAvisoEPGdias//contador de accion de EPG para que no salgan los mensajes hasta repetidas veces
        {
            get
            {
                return AppSettings.GetValueOrDefault(ContAvisoEPGdiasKey, ContAvisoEPGdiasDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(ContAvisoEPGdiasKey, value);
            }
        }

		private const string NotificarAvisoEPGdiasKey = "NotificarAvisoEPGdias";
        /// <summary>
        /// A separate key from ContAvisoEPGdias, and nothing in this class links the two values.
        /// Int fallback 0.
        /// </summary>
        private static readonly int NotificarAvisoEPGdiasDefault = 0;
        public static int NotificarAvisoEPGdias//controla el aviso de EPG caducado
        {
            get
            {
                return AppSettings.GetValueOrDefault(NotificarAvisoEPGdiasKey, NotificarAvisoEPGdiasDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(NotificarAvisoEPGdiasKey, value);
            }
        }

        private const string OrganizacionKey = "Organizacion"; 
        /// <summary>
        /// The setter stores any int. Values outside the range given in the property note are
        /// accepted and read back unchanged, with no clamping.
        /// </summary>
        private static readonly int OrganizacionDefault = 0;
        public static int Organizacion//Indica como se organizaban las listas  0- Organizacion por defecto(file), 1- Lista de favoritos, 2- Listas por vistas, 3- Listas por Pais, 4- Counter por uso. 5- Alfabetica
        {
            get
            {
                return AppSettings.GetValueOrDefault(OrganizacionKey, OrganizacionDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(OrganizacionKey, value);
            }
        }

        private const string OcultarURLPrivadasKey = "OcultarURLPrivadas";//Lo uso para uso interno
        /// <summary>
        /// Off by default, so the mode described at the property is inactive until enabled.
        /// </summary>
        private static readonly bool OcultarURLPrivadasDefault = false;
        public static bool OcultarURLPrivadas//Modo seguridad de los canales pasa a url privada pone canal en privado
        {
            get
            {
                return AppSettings.GetValueOrDefault(OcultarURLPrivadasKey, OcultarURLPrivadasDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(OcultarURLPrivadasKey, value);
            }
        }

        private const string EPGCompletoPaisKey = "EPGCompletoPais";
        /// <summary>
        /// Off until stored.
        /// </summary>
        private static readonly bool EPGCompletoPaisDefault = false;
        public static bool EPGCompletoPais
        {
            get
            {
                return AppSettings.GetValueOrDefault(EPGCompletoPaisKey, EPGCompletoPaisDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(EPGCompletoPaisKey, value);
            }
        }

        private const string PrivacidadKey = "Privacidad";
        /// <summary>
        /// Off until stored; a plain flag with no side effects here.
        /// </summary>
        private static readonly bool PrivacidadDefault = false;
        public static bool Privacidad
        {
            get
            {
                return AppSettings.GetValueOrDefault(PrivacidadKey, PrivacidadDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(PrivacidadKey, value);
            }
        }

        private const string EstirarPantallaCompletaKey = "EstirarPantallaCompleta";
        /// <summary>
        /// Off by default, and independent of startFullScreen: each option has its own key.
        /// </summary>
        private static readonly bool EstirarPantallaCompletaDefault = false;
        public static bool EstirarPantallaCompleta
        {
            get
            {
                return AppSettings.GetValueOrDefault(EstirarPantallaCompletaKey, EstirarPantallaCompletaDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(EstirarPantallaCompletaKey, value);
            }
        }

        private const string RecordarUltimoRemotoKey = "RecordarUltimoRemoto";
        /// <summary>
        /// On by default. The N, D and Web entries below are separate keys, and this class does not
        /// clear them when this flag is turned off.
        /// </summary>
        private static readonly bool RecordarUltimoRemotoDefault = true;
        public static bool RecordarUltimoRemoto
        {
            get
            {
                return AppSettings.GetValueOrDefault(RecordarUltimoRemotoKey, RecordarUltimoRemotoDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(RecordarUltimoRemotoKey, value);
            }
        }
        private const string RecordarUltimoRemotoNKey = "RecordarUltimoRemotoN";
        /// <summary>
        /// The companion entries have different fallbacks: N returns null when unset, while D and
        /// Web return "". A check for a missing value on N therefore needs a null test, and on the
        /// other two an empty-string test.
        /// </summary>
        private static readonly string RecordarUltimoRemotoNDefault = null;
        public static string RecordarUltimoRemotoN
        {
            get
            {
                return AppSettings.GetValueOrDefault(RecordarUltimoRemotoNKey, RecordarUltimoRemotoNDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(RecordarUltimoRemotoNKey, value);
            }
        }
        private const string RecordarUltimoRemotoDKey = "RecordarUltimoRemotoD";
        private static readonly string RecordarUltimoRemotoDDefault = "";
        public static string RecordarUltimoRemotoD
        {
            get
            {
                return AppSettings.GetValueOrDefault(RecordarUltimoRemotoDKey, RecordarUltimoRemotoDDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(RecordarUltimoRemotoDKey, value);
            }
        }
        private const string RecordarUltimoRemotoWebKey = "RecordarUltimoRemotoWeb";
        private static readonly string RecordarUltimoRemotoWebDefault = "";
        public static string RecordarUltimoRemotoWeb
        {
            get
            {
                return AppSettings.GetValueOrDefault(RecordarUltimoRemotoWebKey, RecordarUltimoRemotoWebDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(RecordarUltimoRemotoWebKey, value);
            }
        }

        /// <summary>
        /// The plain int literal 0 keeps the read typed as int, matching the int the setter writes.
        /// </summary>
        public static int contadorAdsTV
        {
            get
            {
                return AppSettings.GetValueOrDefault("contadorAdsTV", 0);
            }
            set
            {
                AppSettings.AddOrUpdateValue("contadorAdsTV", value);
            }
        }    
        
        /// <summary>
        /// Falls back to 0, unlike dias_epg, whose fallback is 7.
        /// </summary>
        public static int dias_tv
        {
            get
            {
                return AppSettings.GetValueOrDefault("dias_tv", 0);
            }
            set
            {
                AppSettings.AddOrUpdateValue("dias_tv", value);
            }
        }

		/// <summary>
		/// The typed null fallback makes reads before any assignment return null.
		/// </summary>
		public static string STV
        {
            get
            {
                return AppSettings.GetValueOrDefault("STV", (string)null);
            }
            set
            {
                AppSettings.AddOrUpdateValue("STV", value);
            }
        }

        /// <summary>
        /// Typed null fallback: the folder name reads as null until one is stored.
        /// </summary>
        public static string NameShareByOneDrive//Nombre de la carpeta del usuario para compartir
        {
            get
            {
                return AppSettings.GetValueOrDefault("NameShareByOneDrive", (string)null);
            }
            set
            {
                AppSettings.AddOrUpdateValue("NameShareByOneDrive", value);
            }
        }

        /// <summary>
        /// Off by default; it is stored separately from the onedrivelogin flag below.
        /// </summary>
        public static bool ShareByOneDrive//Indica si el usuario desea guarda sus listas en el servidor para poder compartir
        {
            get
            {
                return AppSettings.GetValueOrDefault("ShareByOneDrive", false);
            }
            set
            {
                AppSettings.AddOrUpdateValue("ShareByOneDrive", value);
            }
        }

        /// <summary>
        /// Off by default. This flag and TiempoOnedrive are separate entries, and nothing here
        /// updates one when the other is written.
        /// </summary>
        public static bool onedrivelogin//indica si el usuario a realizado el login en onedrive
        {
            get
            {
                return AppSettings.GetValueOrDefault("onedrivelogin", false);
            }
            set
            {
                AppSettings.AddOrUpdateValue("onedrivelogin", value);
            }
        }

        /// <summary>
        /// The L suffix makes the fallback a long, so the read uses the same long type the setter
        /// writes; a plain 0 would select the int read instead.
        /// </summary>
        public static long TiempoOnedrive//indica cuando se realizo el login para controlar la duración del login
        {
            get
            {
                return AppSettings.GetValueOrDefault("TiempoOnedrive", 0L);
            }
            set
            {
                AppSettings.AddOrUpdateValue("TiempoOnedrive", value);
            }
        }

        /// <summary>
        /// The fallback is null, so no built-in address is returned before a value is stored.
        /// </summary>
        public static string UrlGraph//direccion base de Microsoft Graph (OneDrive), la pone el arranque
        {
            get
            {
                return AppSettings.GetValueOrDefault("UrlGraph", (string)null);
            }
            set
            {
                AppSettings.AddOrUpdateValue("UrlGraph", value);
            }
        }

        /// <summary>
        /// Same typed null fallback as UrlGraph.
        /// </summary>
        public static string UrlLogin//autoridad del inicio de sesion de la cuenta Microsoft, la pone el arranque
        {
            get
            {
                return AppSettings.GetValueOrDefault("UrlLogin", (string)null);
            }
            set
            {
                AppSettings.AddOrUpdateValue("UrlLogin", value);
            }
        }

        /// <summary>
        /// Null until assigned; this class does not generate an identifier.
        /// </summary>
        public static string IdRemoto//identificador de este dispositivo en el control remoto por la nube
        {
            get
            {
                return AppSettings.GetValueOrDefault("IdRemoto", (string)null);
            }
            set
            {
                AppSettings.AddOrUpdateValue("IdRemoto", value);
            }
        }

        /// <summary>
        /// The stored key is "AdsPersonalizado", without the final s of the property name, and both
        /// literals must keep that exact spelling to read previously saved choices. The fallback is
        /// true.
        /// </summary>
        public static bool AdsPersonalizados // Indica si puede lanzar anuncios personalizados en la TV's de Android
        {
            get
            {
                return AppSettings.GetValueOrDefault("AdsPersonalizado", true);
            }
            set
            {
                AppSettings.AddOrUpdateValue("AdsPersonalizado", value);
            }
        }

        /// <summary>
        /// Falls back to "", unlike most other address-like entries here, which fall back to null.
        /// </summary>
        public static string ServerDVBI
        {
            get
            {
                return AppSettings.GetValueOrDefault("ServerDVBI", "");
            }
            set
            {
                AppSettings.AddOrUpdateValue("ServerDVBI", value);
            }
        }

        /// <summary>
        /// Off until stored.
        /// </summary>
        public static bool IsDVBIActive
        {
            get
            {
                return AppSettings.GetValueOrDefault("IsDVBIActive", false);
            }
            set
            {
                AppSettings.AddOrUpdateValue("IsDVBIActive", value);
            }
        }

        /// <summary>
        /// On by default.
        /// </summary>
        public static bool LevelShare
        {
            get
            {
                return AppSettings.GetValueOrDefault("LevelShare", true);
            }
            set
            {
                AppSettings.AddOrUpdateValue("LevelShare", value);
            }
        }

        /// <summary>
        /// Off by default, so the option the property note describes stays unavailable until it is
        /// set.
        /// </summary>
        public static bool EPGAccess//Acceso a la opcion de EIT sin descarga
        {
            get
            {
                return AppSettings.GetValueOrDefault("EPGAccess", false);
            }
            set
            {
                AppSettings.AddOrUpdateValue("EPGAccess", value);
            }
        }

        /// <summary>
        /// The fallback is 1 rather than 0, so a fresh install reads one day.
        /// </summary>
        public static int AdsDiasSmartTV //controla los dias de publicidad que se muestran en calendario
        {
            get
            {
                return AppSettings.GetValueOrDefault("AdsDiasSmartTV", 1);
            }
            set
            {
                AppSettings.AddOrUpdateValue("AdsDiasSmartTV", value);
            }
        }

        /// <summary>
        /// The 0L fallback keeps the read typed as long, and the value stays 0 until the first
        /// update is recorded.
        /// </summary>
        public static long LastUpdateDB //control de actualizacion de las bases de datos
        {
            get
            {
                return AppSettings.GetValueOrDefault("LastUpdateDB", 0L);
            }
            set
            {
                AppSettings.AddOrUpdateValue("LastUpdateDB", value);
            }
        }

        /// <summary>
        /// Off by default; it is stored independently of descargaLogos.
        /// </summary>
        public static bool DefaultLogo //Indica si quiere ver el logo solo de forma local (ignora forzar la descarga de logos)
        {
            get
            {
                return AppSettings.GetValueOrDefault("DefaultLogo", false);
            }
            set
            {
                AppSettings.AddOrUpdateValue("DefaultLogo", value);
            }
        }

        /// <summary>
        /// A plain stored bool: once set it stays true across reads, and across later starts of the
        /// app, until a caller stores false.
        /// </summary>
        public static bool EditListFileM3U //Necesiero estop para que no se llame a limpiar la lista de omxPlayer en la opcion edit file m3u, solo cuando se actualiza la con el observable
        {
            get
            {
                return AppSettings.GetValueOrDefault("EditListFileM3U", false);
            }
            set
            {
                AppSettings.AddOrUpdateValue("EditListFileM3U", value);
            }
        }

        private const string EPGPagadosKey = "EPGPagados";
        /// <summary>
        /// The value is in ticks, and one day is TimeSpan.TicksPerDay = 864,000,000,000 ticks. For
        /// example, a date 30 days after a stored value v is v + 25,920,000,000,000.
        /// </summary>
        private static readonly long EPGPagadosDefault = 0;
        public static long EPGPagados //fecha (ticks UTC) hasta la que esta pagada la licencia de EPG, 0 si no hay licencia
        {
            get
            {
                return AppSettings.GetValueOrDefault(EPGPagadosKey, EPGPagadosDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(EPGPagadosKey, value);
            }
        }

        private const string AnunciosPagadosKey = "AnunciosPagados";
        /// <summary>
        /// A separate key from EPGPagados, so the two dates are stored and read independently; both
        /// fall back to 0.
        /// </summary>
        private static readonly long AnunciosPagadosDefault = 0;
        public static long AnunciosPagados //fecha (ticks UTC) hasta la que esta pagada la licencia sin anuncios, 0 si no hay licencia
        {
            get
            {
                return AppSettings.GetValueOrDefault(AnunciosPagadosKey, AnunciosPagadosDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(AnunciosPagadosKey, value);
            }
        }

        #endregion


    }
}
