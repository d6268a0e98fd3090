using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using HtmlAgilityPack;
using PrineTor;
using SQLite;
using TV_Universal;
using Xamarin.DataModel;
using Xamarin.Forms;
using static TV_Universal.Utilidades;

namespace TVOnlinePlatform.DataModel
{
    internal partial class DatosBBDD
    {
        /// <summary>
        /// Lee las guias XMLTV externas dadas de alta por el usuario
        /// </summary>
        public async static Task<List<EPGExterno>> ReadEPGExterno()
        {
            SQLiteAsyncConnection db = getDbEPG();
            await db.CreateTableAsync<EPGExterno>().ConfigureAwait(false);
            return await db.QueryAsync<EPGExterno>("select * from EPGExterno").ConfigureAwait(false);
        }

        /// <summary>
        /// Da de alta una guia XMLTV externa y carga sus programas. Devuelve FALSE si ya existe o no es una guia XMLTV.
        /// </summary>
        public async static Task<bool> AddEPGExterno(string nombre, string url)
        {
            SQLiteAsyncConnection db = getDbEPG();
            await db.CreateTableAsync<EPGExterno>().ConfigureAwait(false);
            try
            {
                await db.InsertAsync(new EPGExterno() { Name = nombre, Url = url }).ConfigureAwait(false);
            }
            catch (Exception)
            {
                return false;
            }

            try
            {
                await GetEPGExtern(url);
                return true;
            }
            catch (Exception)
            {
                await db.ExecuteAsync("delete from EPGExterno where Url = ?", url).ConfigureAwait(false);
                return false;
            }
        }

        /// <summary>
        /// Borra una guia XMLTV externa y sus programas
        /// </summary>
        public async static Task<bool> DeleteEPGExterno(EPGExterno epg)
        {
            try
            {
                SQLiteAsyncConnection db = getDbEPG();
                await db.CreateTableAsync<EPGExterno>().ConfigureAwait(false);
                await db.CreateTableAsync<EPGExternoXMLTV>().ConfigureAwait(false);
                await db.ExecuteAsync("delete from EPGExternoXMLTV where Origen = ?", epg.Url).ConfigureAwait(false);
                await db.ExecuteAsync("delete from EPGExterno where Url = ?", epg.Url).ConfigureAwait(false);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Descarga una guia XMLTV (tambien comprimida con gzip) y guarda sus programas en EPGExternoXMLTV:
        /// NombreCanal es el id del canal en la guia y Alias su display-name. Lanza una excepcion si no es una guia XMLTV.
        /// </summary>
        public async static Task GetEPGExtern(string url)
        {
            byte[] datos;
            using (HttpClient cliente = new HttpClient())
            {
                datos = await cliente.GetByteArrayAsync(url).ConfigureAwait(false);
            }
            Stream fichero = new MemoryStream(datos);
            if (datos.Length > 1 && datos[0] == 0x1f && datos[1] == 0x8b)
            {
                fichero = new GZipStream(fichero, CompressionMode.Decompress);
            }

            Dictionary<string, string> nombres = new Dictionary<string, string>();
            List<EPGExternoXMLTV> lista = new List<EPGExternoXMLTV>();
            using (XmlReader reader = XmlReader.Create(fichero, new XmlReaderSettings() { DtdProcessing = DtdProcessing.Ignore }))
            {
                reader.MoveToContent();
                if (reader.Name != "tv") throw new FormatException("XMLTV: " + reader.Name);
                reader.Read();
                while (!reader.EOF)
                {
                    if (reader.NodeType != XmlNodeType.Element)
                    {
                        reader.Read();
                        continue;
                    }
                    XElement nodo = (XElement)XNode.ReadFrom(reader);
                    string id = (string)nodo.Attribute(nodo.Name == "channel" ? "id" : "channel");
                    if (nodo.Name == "channel")
                    {
                        nombres[id] = (string)nodo.Element("display-name") ?? id;
                    }
                    else if (nodo.Name == "programme")
                    {
                        string alias;
                        lista.Add(new EPGExternoXMLTV()
                        {
                            NombreCanal = id,
                            Alias = nombres.TryGetValue(id, out alias) ? alias : id,
                            NombrePrograma = (string)nodo.Element("title"),
                            Descripcion = (string)nodo.Element("desc"),
                            Imagen = (string)nodo.Element("icon")?.Attribute("src"),
                            HoraInicio = HoraXMLTV((string)nodo.Attribute("start")),
                            HoraFin = HoraXMLTV((string)nodo.Attribute("stop")),
                            Origen = url
                        });
                    }
                }
            }
            await saveEPGExterno(lista);
        }

        /// <summary>
        /// Pasa una hora XMLTV ("YYYYMMDDhhmmss +hhmm", sin zona es UTC) a segundos desde 1970
        /// </summary>
        private static Int64 HoraXMLTV(string hora)
        {
            if (string.IsNullOrEmpty(hora)) return 0;
            string[] partes = hora.Trim().Split(' ');
            DateTime fecha = DateTime.ParseExact(partes[0].PadRight(14, '0').Substring(0, 14), "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
            TimeSpan zona = TimeSpan.Zero;
            if (partes.Length > 1)
            {
                zona = TimeSpan.ParseExact(partes[1].Substring(1), "hhmm", CultureInfo.InvariantCulture);
                if (partes[1][0] == '-') zona = zona.Negate();
            }
            return ToEpochTime(new DateTimeOffset(fecha, zona));
        }

        /// <summary>
        /// Logo propio del canal privado indicado, o null si no tiene
        /// </summary>
        public async static Task<ImagePrivada> getLogoPrivada(string name)
        {
            SQLiteAsyncConnection db = getDb();
            await db.CreateTableAsync<ImagePrivada>().ConfigureAwait(false);
            List<ImagePrivada> resultado = await db.QueryAsync<ImagePrivada>("select * from ImagePrivada where Nombre = ?", name).ConfigureAwait(false);
            return resultado.FirstOrDefault();
        }

        /// <summary>
        /// Carga la parrilla completa: una fila por canal de la guia publica y de las guias externas, con sus programas de ahora a mañana
        /// </summary>
        public async static Task<List<EPGFullParent>> loadEPGCompletoFull()
        {
            SQLiteAsyncConnection db = getDbEPG();
            await db.CreateTableAsync<EPG>().ConfigureAwait(false);
            await db.CreateTableAsync<EPGExternoXMLTV>().ConfigureAwait(false);

            Int64 ahora = ToEpochTime(DateTimeOffset.UtcNow);
            Int64 manana = ToEpochTime(DateTimeOffset.UtcNow.AddDays(1));

            //Logo de la guia: el del canal del usuario que la tiene
            Dictionary<string, string> logos = new Dictionary<string, string>();
            foreach (CanList canal in await LeerEPGLista(true))
            {
                logos[canal.EPG] = canal.Imagen;
            }

            List<string> canales = (await db.QueryAsync<EPG>("select distinct NombreCanal from EPG order by NombreCanal").ConfigureAwait(false)).Select(x => x.NombreCanal).ToList();
            foreach (EPGExternoXMLTV externo in await getListaEPGExternCompleto(db))
            {
                if (!canales.Contains(externo.NombreCanal)) canales.Add(externo.NombreCanal);
            }

            List<EPGFullParent> parrilla = new List<EPGFullParent>();
            foreach (string nombre in canales)
            {
                List<EPGFull> programas = await LeerEPGFullParrilla(db, nombre, ahora, manana, ahora);
                if (programas.Count == 0) continue;
                string logo;
                logos.TryGetValue(nombre, out logo);
                parrilla.Add(new EPGFullParent() { NombreCanal = nombre, AliasCanal = programas[0].AliasCanal, LogoCanal = logo, Items = programas });
            }
            return parrilla;
        }

        /// <summary>
        /// Borra un logo de su paquete: el fichero, la fila y, con OneDrive, la copia de la nube
        /// </summary>
        public static async Task<bool> DeleteFotoFromPack(string nameFile)
        {
            try
            {
                SQLiteAsyncConnection db = getDb();
                await db.CreateTableAsync<LogoPaquete>().ConfigureAwait(false);

                var listIcons = await db.QueryAsync<LogoPaquete>("Select * from LogoPaquete where NameFile = ?", nameFile).ConfigureAwait(false);

                var rutFile = DependencyService.Get<IFile>().rutaIconPrivado(nameFile);
                if (File.Exists(rutFile))
                {
                    File.Delete(rutFile);
                }

                await db.ExecuteAsync("delete from LogoPaquete where NameFile = ?", nameFile).ConfigureAwait(false);

                if (Estadisticas.leerOneDrive())
                {
                    foreach (var item in listIcons)
                        await NubeOneDrive.Instance.DeleteIcons(item);
                }
                return true;
            }
            catch (Exception)
            {
                CleanBadUploadsIcons();
                return false;
            }
        }

        /// <summary>
        /// Logos del paquete que aun no estan subidos a OneDrive
        /// </summary>
        public static async Task<List<LogoPaquete>> ReadFotosFromPackPendingUpload(string idPaquete)
        {
            try
            {
                SQLiteAsyncConnection db = getDb();
                await db.CreateTableAsync<LogoPaquete>().ConfigureAwait(false);
                return await db.QueryAsync<LogoPaquete>("Select * from LogoPaquete where IDPaquete = ? and isOnedrive = 0", idPaquete).ConfigureAwait(false);
            }
            catch (Exception)
            {
                return new List<LogoPaquete>();
            }
        }

        /// <summary>
        /// Guarda el estado de un logo (subido a OneDrive, local)
        /// </summary>
        public static async Task UpdateFotoFromPack(LogoPaquete icon)
        {
            SQLiteAsyncConnection db = getDb();
            await db.CreateTableAsync<LogoPaquete>().ConfigureAwait(false);
            await db.UpdateAsync(icon).ConfigureAwait(false);
        }

        /// <summary>
        /// Quita los logos que se quedaron a medias: filas cuyo fichero no llego a la carpeta de iconos
        /// </summary>
        public static async Task CleanBadUploadsIcons()
        {
            try
            {
                SQLiteAsyncConnection db = getDb();
                await db.CreateTableAsync<LogoPaquete>().ConfigureAwait(false);
                foreach (LogoPaquete icon in await db.QueryAsync<LogoPaquete>("Select * from LogoPaquete").ConfigureAwait(false))
                {
                    if (!File.Exists(DependencyService.Get<IFile>().rutaIconPrivado(icon.NameFile)))
                    {
                        await db.DeleteAsync(icon).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Dispositivos de la red local con los que ya se ha conectado
        /// </summary>
        public async static Task<List<DipositivosConocidosdb>> getListaDispositivos()
        {
            SQLiteAsyncConnection db = getDb();
            await db.CreateTableAsync<DipositivosConocidosdb>().ConfigureAwait(false);
            return await db.QueryAsync<DipositivosConocidosdb>("select * from DipositivosConocidosdb").ConfigureAwait(false);
        }

        public async static Task addDispositivo(string nombre)
        {
            SQLiteAsyncConnection db = getDb();
            await db.CreateTableAsync<DipositivosConocidosdb>().ConfigureAwait(false);
            if (await db.ExecuteScalarAsync<int>("select count(*) from DipositivosConocidosdb where Nombre = ?", nombre).ConfigureAwait(false) == 0)
                await db.InsertAsync(new DipositivosConocidosdb { Nombre = nombre }).ConfigureAwait(false);
        }

        public async static Task delDispositivo(DipositivosConocidosdb item)
        {
            SQLiteAsyncConnection db = getDb();
            await db.CreateTableAsync<DipositivosConocidosdb>().ConfigureAwait(false);
            await db.ExecuteAsync("delete from DipositivosConocidosdb where Nombre = ?", item.Nombre).ConfigureAwait(false);
        }

        /// <summary>
        /// Lee la lista de dispositivos guardada en la nube (devices.prinetor):
        /// &lt;devices&gt;&lt;device&gt;&lt;name/&gt;&lt;ip/&gt;&lt;lastdate/&gt;&lt;/device&gt;...&lt;/devices&gt;, lastdate en segundos desde 1970
        /// </summary>
        public static List<DevicesForWeb> readXMLDevices(string xml)
        {
            return XDocument.Parse(xml).Root.Elements("device").Select(d => new DevicesForWeb()
            {
                Name = (string)d.Element("name"),
                Ip = (string)d.Element("ip"),
                LastDate = (string)d.Element("lastdate")
            }).ToList();
        }

        public static string writeXMLDevices(List<DevicesForWeb> dispositivos)
        {
            return new XElement("devices", dispositivos.Select(d => new XElement("device",
                new XElement("name", d.Name), new XElement("ip", d.Ip), new XElement("lastdate", d.LastDate)))).ToString();
        }

        /// <summary>
        /// Lee la carta de un canal que no es de YouTube: una pagina HTML cuyos videos son enlaces con su miniatura (a href con img).
        /// La pagina N (desde 0) se alcanza siguiendo N veces el enlace rel="next". Devuelve null si no hay esa pagina o falla la descarga.
        /// </summary>
        public async static Task<List<VoDGeneric>> ParseDataVOD(string url, string page)
        {
            try
            {
                Uri direccion = new Uri(url);
                HtmlDocument doc = new HtmlDocument();
                using (HttpClient cliente = new HttpClient())
                {
                    doc.LoadHtml(await cliente.GetStringAsync(direccion).ConfigureAwait(false));
                    for (int i = 0; i < Convert.ToInt32(page); i++)
                    {
                        HtmlNode siguiente = doc.DocumentNode.SelectSingleNode("//*[@rel='next'][@href]");
                        if (siguiente == null) return null;
                        direccion = new Uri(direccion, HtmlEntity.DeEntitize(siguiente.GetAttributeValue("href", "")));
                        doc.LoadHtml(await cliente.GetStringAsync(direccion).ConfigureAwait(false));
                    }
                }

                List<VoDGeneric> lista = new List<VoDGeneric>();
                HtmlNodeCollection enlaces = doc.DocumentNode.SelectNodes("//a[@href][.//img[@src]]");
                if (enlaces == null) return lista;
                foreach (HtmlNode enlace in enlaces)
                {
                    HtmlNode img = enlace.SelectSingleNode(".//img[@src]");
                    string texto = HtmlEntity.DeEntitize(enlace.InnerText).Trim();
                    string titulo = enlace.GetAttributeValue("title", null) ?? img.GetAttributeValue("alt", null) ?? texto;
                    lista.Add(new VoDGeneric()
                    {
                        Title = HtmlEntity.DeEntitize(titulo).Trim(),
                        Description = texto,
                        Imagen = new Uri(direccion, HtmlEntity.DeEntitize(img.GetAttributeValue("src", ""))).ToString(),
                        Url = new Uri(direccion, HtmlEntity.DeEntitize(enlace.GetAttributeValue("href", ""))).ToString()
                    });
                }
                return lista;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
