using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Newtonsoft.Json;
using PrineTor.Helpers;
using PrineTor.MusicUniv.Models;
using SQLite;
using TV_Universal;
using Xamarin.DataModel;

namespace TVOnlinePlatform.DataModel
{
    /// <summary>
    /// Lo que la app pide a su servidor: servidores, paises, lista publica, listas del usuario por url, logos, tienda, promociones y licencias.
    /// </summary>
    internal partial class DatosBBDD
    {
        public static List<RowLogic> listaRemota;
        public static DateTime dateUpdate;

        public static string getVersion()
        {
            return Estadisticas.getVersionApp();
        }

        public static async Task<List<Servidores>> getListaServidor()
        {
            SQLiteAsyncConnection db = getDb();
            await db.CreateTableAsync<Servidores>().ConfigureAwait(false);
            return await db.Table<Servidores>().ToListAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Guarda el servidor de la app (ajuste ServidorApp) en Servidores, con su guia y su TV web.
        /// </summary>
        public static async Task InicializarApp()
        {
            if (string.IsNullOrEmpty(Settings.ServidorApp))
            {
                return;
            }
            string servidor = Settings.ServidorApp.TrimEnd('/') + "/";
            SQLiteAsyncConnection db = getDb();
            await db.CreateTableAsync<Servidores>().ConfigureAwait(false);
            await db.InsertOrReplaceAsync(new Servidores { Nombre = servidor + "appTV/" }).ConfigureAwait(false);
            Settings.ServerEPG = servidor + "epg/";
            PrineTor.PageXaml.HubPage.setGoPais(true);//primer inicio: el usuario elige sus paises
        }

        /// <summary>
        /// Direccion de una ruta del servidor de la app: la del primer servidor con /appTV/ cambiado por /RUTA.
        /// </summary>
        internal static async Task<Uri> UrlServidor(string ruta)
        {
            List<Servidores> lista = await getListaServidor();
            if (lista.Count == 0)
            {
                await InicializarApp();
                lista = await getListaServidor();
            }
            return new Uri(lista[0].Nombre.Replace("http:", "https:").Replace("/appTV/", "/" + ruta));
        }

        /// <summary>
        /// Formulario con los paises elegidos por el usuario (paises=ES,PT).
        /// </summary>
        public static async Task<string> AskPaisesServidor()
        {
            SQLiteAsyncConnection db = getDb();
            await db.CreateTableAsync<Paises>().ConfigureAwait(false);
            List<Paises> paises = await db.QueryAsync<Paises>("select * from Paises where Visibilidad==1").ConfigureAwait(false);
            return "paises=" + Uri.EscapeDataString(string.Join(",", paises.Select(x => x.Pais)));
        }

        /// <summary>
        /// Guarda los canales publicos (canalpublica) de la respuesta del servidor: los nuevos se añaden visibles, los que siguen
        /// se actualizan conservando alias, visibilidad y favorito, y los que ya no estan se borran.
        /// </summary>
        public static async Task<bool> ActualizarListaPublicaBBDD(XElement root, string url)
        {
            SQLiteAsyncConnection db = getDb();
            await db.CreateTableAsync<CanList>().ConfigureAwait(false);
            List<CanList> antiguos = await db.QueryAsync<CanList>("select * from CanList where IDLista==-1").ConfigureAwait(false);
            List<CanList> nuevos = new List<CanList>();
            foreach (XElement item in root.Elements("canalpublica"))
            {
                string nombre = (string)item.Element("nombre");
                CanList canal = antiguos.FirstOrDefault(x => x.Nombre == nombre) ?? new CanList { Nombre = nombre, Alias = nombre, Visibilidad = true, Public = true, IDLista = -1 };
                canal.Url = (string)item.Element("url");
                canal.Categoria = (string)item.Element("categoria");
                canal.Pais = (string)item.Element("pais");
                canal.EPG = (string)item.Element("epg");
                canal.Imagen = (string)item.Element("imagen");
                canal.UrlLogo = PeticionesImageners2Lista(canal.Imagen, url);
                canal.Datos = (string)item.Element("datos");
                canal.Tipo = (string)item.Element("tipo");
                canal.UrlCarta = (string)item.Element("urlcarta");
                canal.DescCarta = (string)item.Element("desccarta");
                nuevos.Add(canal);
            }

            foreach (CanList canal in antiguos.Except(nuevos))
            {
                await db.DeleteAsync(canal).ConfigureAwait(false);
            }
            await db.UpdateAllAsync(nuevos.Where(x => x.ID != 0)).ConfigureAwait(false);
            await db.InsertAllAsync(nuevos.Where(x => x.ID == 0)).ConfigureAwait(false);
            return true;
        }

        /// <summary>
        /// Vuelve a leer las listas M3U del usuario que tienen direccion: añade los canales nuevos y quita los que ya no estan
        /// (los que siguen no cambian). Si una lista no se puede descargar, con VisibilidadAutomaticaPublicos se ocultan sus canales.
        /// </summary>
        public static async Task ActualizarListaPrivada()
        {
            SQLiteAsyncConnection db = getDb();
            await db.CreateTableAsync<Listas>().ConfigureAwait(false);
            await db.CreateTableAsync<CanList>().ConfigureAwait(false);
            List<Listas> listas = await db.QueryAsync<Listas>("select * from Listas where Url like 'http%'").ConfigureAwait(false);
            foreach (Listas lista in listas)
            {
                List<CanList> leidos;
                try
                {
                    leidos = ParsearM3U(await Utilidades.clienteWeb.GetStringAsync(lista.Url).ConfigureAwait(false), lista.Nombre);
                }
                catch (Exception)
                {
                    if (Settings.VisibilidadAutomaticaPublicos)
                    {
                        await db.ExecuteAsync("update CanList set Visibilidad=0 where IDLista=?", lista.ID).ConfigureAwait(false);
                    }
                    continue;
                }
                if (leidos.Count == 0)
                {
                    continue;
                }

                List<CanList> antiguos = await db.QueryAsync<CanList>("select * from CanList where IDLista=?", lista.ID).ConfigureAwait(false);
                foreach (CanList canal in antiguos.Where(x => !leidos.Any(y => y.Url == x.Url)))
                {
                    await db.DeleteAsync(canal).ConfigureAwait(false);
                }
                List<CanList> nuevos = leidos.Where(x => !antiguos.Any(y => y.Url == x.Url)).ToList();
                nuevos.ForEach(x => x.IDLista = lista.ID);
                await db.InsertAllAsync(nuevos).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Paises de la lista publica: añade los que ofrezca el servidor (sin mostrar) a los ya guardados.
        /// </summary>
        public static async Task<List<Paises>> getPaises()
        {
            SQLiteAsyncConnection db = getDb();
            await db.CreateTableAsync<Paises>().ConfigureAwait(false);
            try
            {
                Uri url = await UrlServidor("paises/");
                XElement paises = XDocument.Parse(await Utilidades.clienteWeb.GetStringAsync(url).ConfigureAwait(false)).Root;
                foreach (XElement pais in paises.Elements("pais"))
                {
                    Paises nuevo = new Paises { Pais = (string)pais.Element("nombre"), Logo = PeticionesImageners2Lista((string)pais.Element("logo"), url.ToString()), Visibilidad = false };
                    await db.InsertAsync(nuevo, "OR IGNORE").ConfigureAwait(false);
                }
            }
            catch (Exception)
            {
            }
            return await db.QueryAsync<Paises>("select * from Paises order by Pais").ConfigureAwait(false);
        }

        /// <summary>
        /// Guarda los paises elegidos; la lista publica se vuelve a descargar en la proxima actualizacion.
        /// </summary>
        public static async Task updatePaises(List<Paises> lista)
        {
            SQLiteAsyncConnection db = getDb();
            await db.CreateTableAsync<Paises>().ConfigureAwait(false);
            await db.UpdateAllAsync(lista).ConfigureAwait(false);
            Estadisticas.setLastUpdateDB(0);
            Estadisticas.updateUltimaFecha(0);//las listas publicas de los nuevos paises se descargan al volver a la parrilla
        }

        /// <summary>
        /// Direccion del logo en el servidor (ruta /logos/); una direccion completa se deja como esta.
        /// </summary>
        public static string PeticionesImageners2Lista(string imagen, string servidor)
        {
            if (imagen.StartsWith("http"))
            {
                return imagen;
            }
            return new Uri(new Uri(servidor.Replace("http:", "https:")), "/logos/" + Path.GetFileName(imagen)).ToString();
        }

        /// <summary>
        /// Servicios de la tienda (JSON de la ruta tienda/); vacia si no se puede leer.
        /// </summary>
        public static async Task<List<ItemTienda>> LeerTienda()
        {
            try
            {
                Uri url = await UrlServidor("tienda/");
                return JsonConvert.DeserializeObject<List<ItemTienda>>(await Utilidades.clienteWeb.GetStringAsync(url).ConfigureAwait(false));
            }
            catch (Exception)
            {
                return new List<ItemTienda>();
            }
        }

        /// <summary>
        /// Respuesta del servidor a un cupon: &lt;promo&gt;&lt;tipo/&gt;&lt;cantidad/&gt;&lt;/promo&gt;.
        /// </summary>
        public static Promo obtenerPromo(string xml)
        {
            XElement promo = XDocument.Parse(xml).Root;
            return new Promo { tipo = (string)promo.Element("tipo"), cantidad = (int)promo.Element("cantidad") };
        }

        /// <summary>
        /// Licencias del usuario (JSON de la ruta licencias/); ninguna si el servidor las rechaza.
        /// </summary>
        public static async Task<List<CuentaUsuario>> ProcesarLicencias(string userId, string datos)
        {
            try
            {
                string post = "usuario=" + Uri.EscapeDataString(userId) + "&datos=" + Uri.EscapeDataString(datos);
                return JsonConvert.DeserializeObject<List<CuentaUsuario>>(await Utilidades.WebPost(post, await UrlServidor("licencias/")));
            }
            catch (Exception)
            {
                return new List<CuentaUsuario>();
            }
        }

        /// <summary>
        /// Añade la lista IPTV de una licencia (datos es su direccion) marcada como publica.
        /// </summary>
        public static async Task AddPublicIPTVlist(string datos, string nombre)
        {
            if (await GuardarLista(nombre, datos))
            {
                SQLiteAsyncConnection db = getDb();
                await db.ExecuteAsync("update Listas set IsPublic=1 where Url=?", datos).ConfigureAwait(false);
            }
        }
    }
}
