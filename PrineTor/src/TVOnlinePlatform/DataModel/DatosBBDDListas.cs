using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml;
using Newtonsoft.Json.Linq;
using SQLite;
using TV_Universal;
using Xamarin.DataModel;
using Xamarin.Essentials;

namespace TVOnlinePlatform.DataModel
{
    internal partial class DatosBBDD
    {
        //Cambios pendientes de subir o bajar de OneDrive
        public static bool subirOnedrive;
        public static bool bajarOnedrive;

        #region Canales

        /// <summary>
        /// Todos los canales (públicos, de listas y añadidos a mano) en el orden en que se muestran
        /// </summary>
        public async static Task<List<CanList>> getCanListas()
        {
            SQLiteAsyncConnection db = getDb();
            await db.CreateTableAsync<CanList>().ConfigureAwait(false);
            return await db.QueryAsync<CanList>("select * from CanList order by ID asc").ConfigureAwait(false);
        }

        /// <summary>
        /// El canal con ese ID, o null si no existe
        /// </summary>
        public async static Task<CanList> getCanListas(int id)
        {
            SQLiteAsyncConnection db = getDb();
            await db.CreateTableAsync<CanList>().ConfigureAwait(false);
            return await db.FindAsync<CanList>(id).ConfigureAwait(false);
        }

        public async static Task<CanList> getCanListas(string id)
        {
            return await getCanListas(Convert.ToInt32(id));
        }

        /// <summary>
        /// El canal de un DatosCanal (su UniqueId es el ID del canal), o null si no existe
        /// </summary>
        public async static Task<CanList> ProcesadoCanalID(string uniqueId)
        {
            try
            {
                return await getCanListas(uniqueId);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async static Task ActualizarCanalPrivado(CanList canal)
        {
            SQLiteAsyncConnection db = getDb();
            await db.CreateTableAsync<CanList>().ConfigureAwait(false);
            await db.UpdateAsync(canal).ConfigureAwait(false);
            await subirCambios();
        }

        public async static Task DeleteCanPrivada(CanList canal)
        {
            SQLiteAsyncConnection db = getDb();
            await db.CreateTableAsync<CanList>().ConfigureAwait(false);
            await db.DeleteAsync(canal).ConfigureAwait(false);
            await subirCambios();
        }

        /// <summary>
        /// Guarda los canales con su nueva posición (ID) y visibilidad: la lista sustituye a todos los canales
        /// </summary>
        public async static Task updateListaCanListas(List<CanList> lista)
        {
            SQLiteAsyncConnection db = getDb();
            await db.CreateTableAsync<CanList>().ConfigureAwait(false);
            await db.RunInTransactionAsync(conn =>
            {
                conn.DeleteAll<CanList>();
                foreach (CanList canal in lista)
                {
                    conn.InsertOrReplace(canal);//InsertOrReplace conserva el ID que le damos
                }
            }).ConfigureAwait(false);
            await subirCambios();
        }

        /// <summary>
        /// El UniqueId del canal que tiene esa guía (se prefieren los visibles), o "null" si no hay ninguno
        /// </summary>
        public async static Task<string> buscarCanal(string nombreCanal)
        {
            SQLiteAsyncConnection db = getDb();
            await db.CreateTableAsync<CanList>().ConfigureAwait(false);
            List<CanList> canales = await db.QueryAsync<CanList>("select * from CanList where EPG=? order by Visibilidad desc, ID asc limit 1", nombreCanal).ConfigureAwait(false);
            if (canales.Count == 0) return "null";
            return canales[0].ID.ToString();
        }

        /// <summary>
        /// El canal del servidor público con ese nombre, o null si no existe
        /// </summary>
        public async static Task<CanList> getCanPublica(string nombreCanal)
        {
            SQLiteAsyncConnection db = getDb();
            await db.CreateTableAsync<CanList>().ConfigureAwait(false);
            List<CanList> canales = await db.QueryAsync<CanList>("select * from CanList where Public==1 and Nombre=? order by ID asc limit 1", nombreCanal).ConfigureAwait(false);
            return canales.FirstOrDefault();
        }

        /// <summary>
        /// Añade un canal a mano (IDLista 0)
        /// </summary>
        public async static Task GuardarCanal(string nombre, string url, string categoria, string pais, string epg, string tipo, string urlCarta)
        {
            SQLiteAsyncConnection db = getDb();
            await db.CreateTableAsync<CanList>().ConfigureAwait(false);
            CanList canal = nuevoCanal(nombre, url, categoria ?? "", null);
            canal.Pais = pais;
            canal.EPG = string.IsNullOrWhiteSpace(epg) ? "null" : epg;//El selector de guias empieza por " "
            canal.Tipo = tipo;
            canal.UrlCarta = Utilidades.Base64Encode(urlCarta ?? "");
            canal.IDLista = 0;
            await db.InsertAsync(canal).ConfigureAwait(false);
            await subirCambios();
        }

        #endregion

        #region Listas

        public async static Task<List<Listas>> getListas()
        {
            SQLiteAsyncConnection db = getDb();
            await db.CreateTableAsync<Listas>().ConfigureAwait(false);
            return await db.QueryAsync<Listas>("select * from Listas order by ID asc").ConfigureAwait(false);
        }

        /// <summary>
        /// La lista con ese ID, o null si no existe (IDLista 0 no es una lista)
        /// </summary>
        public async static Task<Listas> getListas(string id)
        {
            SQLiteAsyncConnection db = getDb();
            await db.CreateTableAsync<Listas>().ConfigureAwait(false);
            return await db.FindAsync<Listas>(Convert.ToInt32(id)).ConfigureAwait(false);
        }

        /// <summary>
        /// Las listas DVB-I, guardadas por GuardarListaDVBI con Url "DVBI#base#nombre"
        /// </summary>
        public async static Task<List<Listas>> getListasDVBI()
        {
            SQLiteAsyncConnection db = getDb();
            await db.CreateTableAsync<Listas>().ConfigureAwait(false);
            return await db.QueryAsync<Listas>("select * from Listas where Url like 'DVBI#%' order by ID asc").ConfigureAwait(false);
        }

        /// <summary>
        /// Borra la lista y sus canales
        /// </summary>
        public async static Task deleteListas(int id)
        {
            try
            {
                SQLiteAsyncConnection db = getDb();
                await db.CreateTableAsync<CanList>().ConfigureAwait(false);
                await db.CreateTableAsync<Listas>().ConfigureAwait(false);
                await db.RunInTransactionAsync(conn =>
                {
                    conn.Execute("delete from CanList where IDLista=?", id);
                    conn.Delete<Listas>(id);
                }).ConfigureAwait(false);
                await subirCambios();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Muestra u oculta los canales de la lista
        /// </summary>
        public async static Task updateVisibilidadListas(bool visible, int id)
        {
            try
            {
                SQLiteAsyncConnection db = getDb();
                await db.CreateTableAsync<CanList>().ConfigureAwait(false);
                await db.ExecuteAsync("update CanList set Visibilidad=? where IDLista=?", visible, id).ConfigureAwait(false);
                await subirCambios();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Convierte una lista descargada en lista local (Url "file"): ya no se actualiza desde su dirección
        /// </summary>
        public async static Task updateList2Local(int id)
        {
            try
            {
                SQLiteAsyncConnection db = getDb();
                await db.CreateTableAsync<Listas>().ConfigureAwait(false);
                await db.ExecuteAsync("update Listas set Url='file' where ID=?", id).ConfigureAwait(false);
                await subirCambios();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Descarga una lista M3U y la guarda con sus canales
        /// </summary>
        /// <returns>FALSE si la URL no responde o no es una lista M3U</returns>
        public async static Task<bool> GuardarLista(string nombre, string url)
        {
            List<CanList> canales;
            try
            {
                using (HttpClient cliente = new HttpClient())
                {
                    canales = ParsearM3U(await cliente.GetStringAsync(url).ConfigureAwait(false), nombre);
                }
            }
            catch (Exception)
            {
                return false;
            }

            if (canales.Count == 0) return false;

            await guardarListaCanales(nombre, url, canales);
            return true;
        }

        /// <summary>
        /// Guarda una lista M3U leída de un archivo (Url "file"); salta una excepción si el archivo no tiene canales
        /// </summary>
        public async static Task guardarListaM3UFile(string nombre, string texto)
        {
            List<CanList> canales = ParsearM3U(texto, nombre);
            if (canales.Count == 0) throw new FormatException("M3U sin canales");

            await guardarListaCanales(nombre, "file", canales);
        }

        /// <summary>
        /// Guarda una lista W3U (JSON de grupos y emisoras) leída de un archivo (Url "file"); salta una excepción si no tiene canales
        /// </summary>
        public async static Task guardarListaW3UFile(string nombre, string texto)
        {
            ParseW3u parser = new ParseW3u();
            parser.readAll(JObject.Parse(texto));

            List<CanList> canales = new List<CanList>();
            foreach (M3U emisora in parser.getLista())
            {
                canales.Add(nuevoCanal(emisora.getTitulo(), emisora.getUrl(), emisora.getCategoria(), null));
            }
            if (canales.Count == 0) throw new FormatException("W3U sin canales");

            await guardarListaCanales(nombre, "file", canales);
        }

        /// <summary>
        /// Guarda una lista compartida por OneDrive (canales de saveXMLBackupShare)
        /// </summary>
        public async static Task GuardarShare(List<CanList> lista, string nombre, string url)
        {
            await guardarListaCanales(nombre, url, lista);
        }

        private async static Task guardarListaCanales(string nombre, string url, List<CanList> canales)
        {
            SQLiteAsyncConnection db = getDb();
            await db.CreateTableAsync<Listas>().ConfigureAwait(false);
            await db.CreateTableAsync<CanList>().ConfigureAwait(false);

            Listas laLista = new Listas();
            laLista.Nombre = nombre;
            laLista.Url = url;
            await db.InsertAsync(laLista).ConfigureAwait(false);

            foreach (CanList canal in canales)
            {
                canal.IDLista = laLista.ID;
                canal.Public = false;
            }
            await db.InsertAllAsync(canales, true).ConfigureAwait(false);

            await subirCambios();
        }

        private static CanList nuevoCanal(string nombre, string url, string categoria, string logo)
        {
            CanList canal = new CanList();
            canal.Nombre = nombre;
            canal.Alias = nombre;
            canal.Url = url;
            canal.Categoria = categoria;
            canal.Pais = "Unknown";
            canal.EPG = "null";
            canal.Imagen = string.IsNullOrEmpty(logo) ? "/logos/privadas.png" : logo;
            canal.UrlLogo = logo ?? "";
            canal.Datos = "";
            canal.Tipo = "tv";
            canal.UrlCarta = "";
            canal.DescCarta = "";
            canal.Visibilidad = true;
            canal.Public = false;
            return canal;
        }

        /// <summary>
        /// Lee los canales de una lista M3U: cada #EXTINF (tvg-logo, group-title y el nombre tras la coma) con la URL de la línea siguiente.
        /// Los canales sin group-title van a la categoría indicada.
        /// </summary>
        internal static List<CanList> ParsearM3U(string texto, string categoria)
        {
            List<CanList> canales = new List<CanList>();
            CanList canal = null;
            foreach (string bruta in texto.Split('\n'))
            {
                string linea = bruta.Trim();
                if (linea.StartsWith("#EXTINF", StringComparison.OrdinalIgnoreCase))
                {
                    //El nombre va tras la primera coma fuera de comillas
                    bool comillas = false;
                    int coma = -1;
                    for (int i = 0; i < linea.Length && coma < 0; i++)
                    {
                        if (linea[i] == '"') comillas = !comillas;
                        else if (linea[i] == ',' && !comillas) coma = i;
                    }
                    string nombre = coma < 0 ? "" : linea.Substring(coma + 1).Trim();
                    string grupo = atributoM3U(linea, "group-title");
                    canal = nuevoCanal(nombre, null, string.IsNullOrEmpty(grupo) ? categoria : grupo, atributoM3U(linea, "tvg-logo"));
                }
                else if (canal != null && linea.Length > 0 && !linea.StartsWith("#"))
                {
                    canal.Url = linea;
                    canales.Add(canal);
                    canal = null;
                }
            }
            return canales;
        }

        private static string atributoM3U(string linea, string atributo)
        {
            Match m = Regex.Match(linea, atributo + "=\"([^\"]*)\"", RegexOptions.IgnoreCase);
            return m.Success ? m.Groups[1].Value.Trim() : null;
        }

        #endregion

        #region Copias de seguridad

        //Mismo sitio que leen NubeOneDrive.sendLastState y sendLastStateShare: la carpeta de datos de la app
        private static string rutaBackup => Path.Combine(FileSystem.AppDataDirectory, "backup.prinetor");
        private static string rutaBackupShare => Path.Combine(FileSystem.AppDataDirectory, "shareall.prinetor");

        /// <summary>
        /// Escribe la copia de seguridad en backup.prinetor
        /// </summary>
        public async static Task backup()
        {
            XmlDocument dom = await crearXMLBackup();
            dom.Save(rutaBackup);
        }

        /// <summary>
        /// Escribe los canales que se comparten en shareall.prinetor
        /// </summary>
        public async static Task backupShare()
        {
            XmlDocument dom = await crearXMLBackupShare();
            dom.Save(rutaBackupShare);
        }

        /// <summary>
        /// Carga una copia hecha por crearXMLBackup: canales de usuario y listas tal cual, posición y visibilidad de los canales
        /// públicos que ya estén (por nombre y país) y los países elegidos. Salta una excepción si el texto no es una copia.
        /// </summary>
        public async static Task saveXMLBackup(string datos)
        {
            XmlDocument dom = new XmlDocument();
            dom.LoadXml(datos);
            XmlElement raiz = dom.DocumentElement;
            if (raiz.Name != "PrineTorBackup") throw new XmlException("No es una copia de PrineTor");

            SQLiteAsyncConnection db = getDb();
            await db.CreateTableAsync<CanList>().ConfigureAwait(false);
            await db.CreateTableAsync<Listas>().ConfigureAwait(false);
            await db.CreateTableAsync<Paises>().ConfigureAwait(false);

            //Canales públicos: vienen del servidor, de la copia solo se recupera su posición y visibilidad
            List<CanList> publicasLocales = await db.QueryAsync<CanList>("select * from CanList where Public==1 order by ID asc").ConfigureAwait(false);
            List<CanList> canales = new List<CanList>();
            foreach (XmlNode nodo in raiz.SelectNodes("publicas/canalpublica"))
            {
                CanList canal = publicasLocales.FirstOrDefault(x => x.Nombre == nodo["nombre"].InnerText && x.Pais == nodo["pais"].InnerText);
                if (canal == null) continue;
                publicasLocales.Remove(canal);
                canal.ID = Convert.ToInt32(nodo["id"].InnerText);
                canal.Visibilidad = Convert.ToBoolean(nodo["visibilidad"].InnerText);
                canales.Add(canal);
            }

            foreach (XmlNode nodo in raiz.SelectNodes("privadas/canalprivada"))
            {
                CanList canal = leerCanalPrivado(nodo);
                canal.ID = Convert.ToInt32(nodo["id"].InnerText);
                canal.IDLista = Convert.ToInt32(nodo["idlista"].InnerText);
                canal.Visibilidad = Convert.ToBoolean(nodo["visibilidad"].InnerText);
                canales.Add(canal);
            }

            List<Listas> listas = new List<Listas>();
            foreach (XmlNode nodo in raiz.SelectNodes("listasprivadas/lista"))
            {
                listas.Add(new Listas() { ID = Convert.ToInt32(nodo["id"].InnerText), Nombre = nodo["nombre"].InnerText, Url = nodo["url"].InnerText });
            }

            List<string> paises = new List<string>();
            foreach (XmlNode nodo in raiz.SelectNodes("paises/pais"))
            {
                paises.Add(nodo.InnerText);
            }

            await db.RunInTransactionAsync(conn =>
            {
                conn.DeleteAll<CanList>();
                foreach (CanList canal in canales)
                {
                    conn.InsertOrReplace(canal);//conserva el ID de la copia
                }
                foreach (CanList canal in publicasLocales)
                {
                    conn.Insert(canal);//los públicos que no estaban en la copia van detrás, con ID nuevo
                }

                conn.DeleteAll<Listas>();
                foreach (Listas lista in listas)
                {
                    conn.InsertOrReplace(lista);
                }

                conn.Execute("update Paises set Visibilidad=0");
                foreach (string pais in paises)
                {
                    if (conn.Execute("update Paises set Visibilidad=1 where Pais=?", pais) == 0)
                    {
                        conn.Insert(new Paises() { Pais = pais, Visibilidad = true });
                    }
                }
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Lee los canales de un archivo hecho por crearXMLBackupShare, o null si no se puede leer
        /// </summary>
        public static List<CanList> saveXMLBackupShare(string datos)
        {
            try
            {
                XmlDocument dom = new XmlDocument();
                dom.LoadXml(datos);
                List<CanList> lista = new List<CanList>();
                foreach (XmlNode nodo in dom.SelectNodes("PrineTorBackup/privadas/canalprivada"))
                {
                    lista.Add(leerCanalPrivado(nodo));
                }
                return lista;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static CanList leerCanalPrivado(XmlNode nodo)
        {
            CanList canal = nuevoCanal(nodo["nombre"].InnerText, nodo["url"].InnerText, nodo["categoria"].InnerText, null);
            canal.Alias = nodo["alias"].InnerText;
            canal.Imagen = nodo["imagen"].InnerText;
            canal.EPG = nodo["epg"].InnerText;
            canal.Datos = nodo["datos"].InnerText;
            canal.Pais = nodo["pais"].InnerText;
            canal.Tipo = nodo["tipo"].InnerText;
            canal.UrlCarta = nodo["urlcarta"]?.InnerText ?? "";
            canal.DescCarta = nodo["desccarta"]?.InnerText ?? "";
            return canal;
        }

        /// <summary>
        /// Sincroniza con OneDrive lo pendiente (subirOnedrive / bajarOnedrive) si el usuario usa OneDrive
        /// </summary>
        /// <param name="bajar">TRUE para traer el estado de la nube, FALSE para subir el de aquí</param>
        public async static Task syncOnedrive(bool bajar)
        {
            try
            {
                if (!Estadisticas.leerOneDrive()) return;

                if (bajar && bajarOnedrive)
                {
                    bajarOnedrive = false;
                    await NubeOneDrive.Instance.getLastState();
                }
                else if (!bajar && subirOnedrive)
                {
                    subirOnedrive = false;
                    await NubeOneDrive.Instance.sendLastState();
                }
            }
            catch (Exception)
            {
            }
        }

        private async static Task subirCambios()
        {
            subirOnedrive = true;
            bajarOnedrive = false;
            await syncOnedrive(false);//Subimos el cambio a Onedrive
        }

        #endregion
    }
}
