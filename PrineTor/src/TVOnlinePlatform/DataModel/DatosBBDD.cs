/*
 * Builds XML backups of the SQLite channel, list and country tables, restores a backup through
 * saveXMLBackup, looks up entries in a remotely fetched list cached in memory, imports DVB-I
 * service lists as channel rows, and manages logo image files together with their LogoPaquete
 * rows. Each database method gets its connection from getDb and calls CreateTableAsync before
 * querying, so a fresh database still has the table. SearchNeuronal and ActualizarListaNeuronal
 * share the static listaRemota and dateUpdate, and the cache is refreshed when it is empty or more
 * than a day old. Logo methods write files to the path from IFile.rutaIconPrivado, insert rows,
 * and push icons through NubeOneDrive when Estadisticas.leerOneDrive() is true; most failures end
 * in CleanBadUploadsIcons.
 */
using System;
using Xamarin.DataModel;
using SQLite;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml;
using System.IO;
using TV_Universal;
using System.IO.Compression;
using Newtonsoft.Json;
using System.Linq;
using PrineTor;
using PrineTor.Resx;
using TV_Universal.DataModel.DVBI;
using Xamarin.Essentials;

namespace TVOnlinePlatform.DataModel
{
    partial class DatosBBDD
    {

        /// <summary>
        /// Builds a document whose root PrineTorBackup has four children in this order: publicas,
        /// privadas, listasprivadas and paises. With publicasSubir false, public channels carry
        /// only id, nombre, visibilidad and pais, and every public and private row is kept. With
        /// publicasSubir true, public channels also carry url, epg, urlcarta, desccarta, datos and
        /// imagen, and hidden channels of both kinds are left out.
        /// </summary>
        public static async Task<XmlDocument> crearXMLBackup(bool publicasSubir=false)
        {

            SQLiteAsyncConnection db = getDb();

            XmlDocument dom = new XmlDocument();
            XmlElement PrineTorBackup = dom.CreateElement("PrineTorBackup");
            dom.AppendChild(PrineTorBackup);

            //Backup de los canales públicos
            XmlElement publicas = dom.CreateElement("publicas");
            // Creates the table if it is absent, so the query below does not fail on a first run
            // with an empty database.
            await db.CreateTableAsync<CanList>().ConfigureAwait(false);
            // Public==1 selects public rows; ordering by ID ascending keeps the element order
            // stable between backups.
            List<CanList> canal = await db.QueryAsync<CanList>("select * from CanList Where Public==" + 1 + " order by ID asc").ConfigureAwait(false);
            foreach (CanList item in canal)
            {
                XmlElement canalpublica = dom.CreateElement("canalpublica");

                XmlElement id = dom.CreateElement("id");
                id.InnerText = item.ID.ToString();
                canalpublica.AppendChild(id);

                XmlElement nombre = dom.CreateElement("nombre");
                nombre.InnerText = item.Nombre;
                canalpublica.AppendChild(nombre);

                XmlElement visibilidad = dom.CreateElement("visibilidad");
                visibilidad.InnerText = item.Visibilidad.ToString();
                canalpublica.AppendChild(visibilidad);

                XmlElement pais = dom.CreateElement("pais");
                pais.InnerText = item.Pais.ToString();
                canalpublica.AppendChild(pais);

                // Only the upload form of the backup needs the full channel data, so these fields
                // are added only in this branch.
                if (publicasSubir)
                {
                    XmlElement url = dom.CreateElement("url");
                    url.InnerText = item.Url;
                    canalpublica.AppendChild(url);

                    XmlElement epg = dom.CreateElement("epg");
                    // A missing EPG is written as the text "null", while the other optional fields
                    // below are written as empty text, so a reader of the backup sees the literal
                    // string "null" here.
                    if (item.EPG != null)
                    {
                        epg.InnerText = item.EPG.ToString();
                    }
                    else
                    {
                        epg.InnerText = "null";
                    }
                    canalpublica.AppendChild(epg);
                    
                    XmlElement urlcarta = dom.CreateElement("urlcarta");
                    if (item.UrlCarta != null)
                    {
                        urlcarta.InnerText = item.UrlCarta.ToString();
                    }
                    else
                    {
                        urlcarta.InnerText = "";
                    }
                    canalpublica.AppendChild(urlcarta);

                    XmlElement desccarta = dom.CreateElement("desccarta");
                    if (item.DescCarta != null)
                    {
                        desccarta.InnerText = item.DescCarta.ToString();
                    }
                    else
                    {
                        desccarta.InnerText = "";
                    }
                    canalpublica.AppendChild(desccarta);

                    XmlElement datos = dom.CreateElement("datos");
                    if (item.Datos != null)
                    {
                        datos.InnerText =item.Datos.ToString();
                    }
                    else
                    {
                        datos.InnerText = "";
                    }
                    canalpublica.AppendChild(datos);
                    
                    XmlElement imagen = dom.CreateElement("imagen");
                    imagen.InnerText = item.Imagen.ToString();
                    canalpublica.AppendChild(imagen);

                    // In the upload form, a public channel with Visibilidad false is built but
                    // never attached, so it does not appear in the output.
                    if(item.Visibilidad)
                        publicas.AppendChild(canalpublica);
                }
                else
                {
                    // In the plain backup, every public row is attached whatever its visibility.
                    publicas.AppendChild(canalpublica);
                }

                
            }

            PrineTorBackup.AppendChild(publicas);

            //Backup de los canales de usuario.
            XmlElement privadas = dom.CreateElement("privadas");
            await db.CreateTableAsync<CanList>().ConfigureAwait(false);
            // The canal variable is reused for the private rows, selected with Public==0.
            canal = await db.QueryAsync<CanList>("select * from CanList Where Public==" + 0 + " order by ID asc").ConfigureAwait(false);
            foreach (CanList item in canal)
            {
                XmlElement canalprivada = dom.CreateElement("canalprivada");

                XmlElement id = dom.CreateElement("id");
                id.InnerText = item.ID.ToString();
                canalprivada.AppendChild(id);

                XmlElement alias = dom.CreateElement("alias");
                alias.InnerText = item.Alias;
                canalprivada.AppendChild(alias);

                XmlElement idlista = dom.CreateElement("idlista");
                idlista.InnerText = item.IDLista.ToString();
                canalprivada.AppendChild(idlista);

                XmlElement nombre = dom.CreateElement("nombre");
                nombre.InnerText = item.Nombre;
                canalprivada.AppendChild(nombre);

                XmlElement visibilidad = dom.CreateElement("visibilidad");
                visibilidad.InnerText = item.Visibilidad.ToString();
                canalprivada.AppendChild(visibilidad);

                XmlElement url = dom.CreateElement("url");
                url.InnerText = item.Url;
                canalprivada.AppendChild(url);

                XmlElement categoria = dom.CreateElement("categoria");
                categoria.InnerText =item.Categoria.ToString();
                canalprivada.AppendChild(categoria);

                XmlElement imagen = dom.CreateElement("imagen");
                imagen.InnerText = item.Imagen.ToString();
                canalprivada.AppendChild(imagen);

                XmlElement epg = dom.CreateElement("epg");
                if (item.EPG != null)
                {
                    epg.InnerText = item.EPG.ToString();
                }
                else
                {
                    epg.InnerText = "null";
                }                    
                canalprivada.AppendChild(epg);

                XmlElement datos = dom.CreateElement("datos");
                if (item.Datos != null)
                {
                    datos.InnerText = item.Datos.ToString();
                }
                else
                {
                    datos.InnerText = "";
                }
                canalprivada.AppendChild(datos);

                
                XmlElement pais = dom.CreateElement("pais");
                // A missing country becomes "Unknown" and a missing type becomes "tv", the same
                // defaults GuardarListaDVBI stores for imported channels.
                if (item.Pais!=null)
                {
                    pais.InnerText = item.Pais.ToString();
                }
                else
                {
                    pais.InnerText = "Unknown";
                }

                canalprivada.AppendChild(pais);

                XmlElement tipo = dom.CreateElement("tipo");
                if (item.Tipo != null)
                {
                    tipo.InnerText = item.Tipo.ToString();
                }
                else
                {
                    tipo.InnerText = "tv";
                }
                canalprivada.AppendChild(tipo);


                // Truth table: upload form and visible gives attached; plain backup gives
                // attached; upload form and hidden gives not attached. The element is attached
                // before urlcarta and desccarta are added, and because it is the same object,
                // those two still appear in the output, after tipo.
                if(publicasSubir && item.Visibilidad)
                    privadas.AppendChild(canalprivada);
                else if (!publicasSubir)
                    privadas.AppendChild(canalprivada);


                XmlElement urlcarta = dom.CreateElement("urlcarta");
                if (item.UrlCarta != null)
                {
                    urlcarta.InnerText = item.UrlCarta.ToString();
                }
                else
                {
                    urlcarta.InnerText = "";
                }
                canalprivada.AppendChild(urlcarta);

                XmlElement desccarta = dom.CreateElement("desccarta");
                if (item.DescCarta != null)
                {
                    desccarta.InnerText = item.DescCarta.ToString();
                }
                else
                {
                    desccarta.InnerText = "";
                }
                canalprivada.AppendChild(desccarta);

            }

            PrineTorBackup.AppendChild(privadas);

            //Backup de las listas personalizadas 
            XmlElement listas_listas = dom.CreateElement("listasprivadas");
            // Each stored list is written with its id, nombre and url; channels refer to these ids
            // through idlista.
            await db.CreateTableAsync<Listas>().ConfigureAwait(false);
            List<Listas> lista = await db.QueryAsync<Listas>("select * from Listas order by ID asc").ConfigureAwait(false);
            foreach (Listas item in lista)
            {
                XmlElement lista_item = dom.CreateElement("lista");


                XmlElement id = dom.CreateElement("id");
                id.InnerText = item.ID.ToString();
                lista_item.AppendChild(id);
                
                XmlElement nombre = dom.CreateElement("nombre");
                nombre.InnerText = item.Nombre;
                lista_item.AppendChild(nombre);

                XmlElement url = dom.CreateElement("url");
                url.InnerText = item.Url;
                lista_item.AppendChild(url);

                listas_listas.AppendChild(lista_item);
            }

            PrineTorBackup.AppendChild(listas_listas);

            XmlElement listas_paises = dom.CreateElement("paises");
            await db.CreateTableAsync<Paises>().ConfigureAwait(false);
            // Only countries whose Visibilidad equals '1' are saved, each as a pais element
            // holding just the country name.
            List<Paises> paises = await db.QueryAsync<Paises>("select * from Paises where Visibilidad=='1'").ConfigureAwait(false);
            foreach (Paises item in paises)
            {
                XmlElement categoria = dom.CreateElement("pais");
                categoria.InnerText = item.Pais;               
                listas_paises.AppendChild(categoria);
            }

            PrineTorBackup.AppendChild(listas_paises);
            return dom;
        }

        /// <summary>
        /// Builds a sharing document with only the privadas section. Rows are filtered in SQL to
        /// private channels with visibilidad 1, and idlista is omitted, so the output does not tie
        /// channels to the sender's lists. Null handling matches crearXMLBackup.
        /// </summary>
        public static async Task<XmlDocument> crearXMLBackupShare()
        {

            SQLiteAsyncConnection db = getDb();

            XmlDocument dom = new XmlDocument();
            XmlElement PrineTorBackup = dom.CreateElement("PrineTorBackup");
            dom.AppendChild(PrineTorBackup);

            //Backup de los canales de usuario.
            XmlElement privadas = dom.CreateElement("privadas");
            await db.CreateTableAsync<CanList>().ConfigureAwait(false);
            // Both conditions are in the query, so hidden channels never reach the loop, unlike
            // crearXMLBackup, which filters inside the loop.
            List<CanList> canal = await db.QueryAsync<CanList>("select * from CanList Where Public==" + 0 + " and visibilidad=="+1 +" order by ID asc").ConfigureAwait(false);
            foreach (CanList item in canal)
            {
                XmlElement canalprivada = dom.CreateElement("canalprivada");

                XmlElement id = dom.CreateElement("id");
                id.InnerText = item.ID.ToString();
                canalprivada.AppendChild(id);

                XmlElement alias = dom.CreateElement("alias");
                alias.InnerText = item.Alias;
                canalprivada.AppendChild(alias);

                XmlElement nombre = dom.CreateElement("nombre");
                nombre.InnerText = item.Nombre;
                canalprivada.AppendChild(nombre);

                XmlElement url = dom.CreateElement("url");
                url.InnerText = item.Url;
                canalprivada.AppendChild(url);

                XmlElement categoria = dom.CreateElement("categoria");
                categoria.InnerText = item.Categoria.ToString();
                canalprivada.AppendChild(categoria);

                XmlElement imagen = dom.CreateElement("imagen");
                imagen.InnerText = item.Imagen.ToString();
                canalprivada.AppendChild(imagen);

                XmlElement epg = dom.CreateElement("epg");
                if (item.EPG != null)
                {
                    epg.InnerText = item.EPG.ToString();
                }
                else
                {
                    epg.InnerText = "null";
                }
                canalprivada.AppendChild(epg);

                XmlElement datos = dom.CreateElement("datos");
                if (item.Datos != null)
                {
                    datos.InnerText = item.Datos.ToString();
                }
                else
                {
                    datos.InnerText = "";
                }
                canalprivada.AppendChild(datos);


                XmlElement pais = dom.CreateElement("pais");
                if (item.Pais != null)
                {
                    pais.InnerText = item.Pais.ToString();
                }
                else
                {
                    pais.InnerText = "Unknown";
                }

                canalprivada.AppendChild(pais);

                XmlElement tipo = dom.CreateElement("tipo");
                if (item.Tipo != null)
                {
                    tipo.InnerText = item.Tipo.ToString();
                }
                else
                {
                    tipo.InnerText = "tv";
                }
                canalprivada.AppendChild(tipo);

                XmlElement urlcarta = dom.CreateElement("urlcarta");
                if (item.UrlCarta != null)
                {
                    urlcarta.InnerText = item.UrlCarta.ToString();
                }
                else
                {
                    urlcarta.InnerText = "";
                }
                canalprivada.AppendChild(urlcarta);

                XmlElement desccarta = dom.CreateElement("desccarta");
                if (item.DescCarta != null)
                {
                    desccarta.InnerText = item.DescCarta.ToString();
                }
                else
                {
                    desccarta.InnerText = "";
                }
                canalprivada.AppendChild(desccarta);

                privadas.AppendChild(canalprivada);
            }

            PrineTorBackup.AppendChild(privadas);

            return dom;
        }
        

        /// <summary>
        /// Carga una copia de seguridad al SQLlite
        /// </summary>
        /// <returns>Devuelve TRUE si carga o falso si no carga o peta.</returns>
        public static async Task<bool> cargarCopia(string datos)
        {
            // Any exception from saveXMLBackup or from the OneDrive push turns into false. The
            // OneDrive state is sent only after the restore has finished without throwing.
            try
            {
                await saveXMLBackup(datos);
                if (Estadisticas.leerOneDrive())
                {
                    await NubeOneDrive.Instance.sendLastState();
                }


            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Returns the cached row whose Id equals url. First throws when nothing matches, and the
        /// catch turns that into null, so "not found", "no data" and "error" all return null.
        /// </summary>
        internal static async Task<RowLogic> SearchNeuronal(string url)
        {
            try
            {
                // Refreshes when the cache is empty or older than one day; TotalDays > 1 means an
                // age of 1.5 days triggers a refresh while 23 hours does not.
                if (listaRemota == null || DateTime.Now.Subtract(dateUpdate).TotalDays > 1)
                {
                    await ActualizarListaNeuronal();
                }

                // The refresh can leave the cache null, for example when every server fails or the
                // server list was empty.
                if (listaRemota == null)
                {
                    return null;
                }

                // A null or empty url returns null without searching.
                if (url != null && !url.Equals(""))
                {
                    return listaRemota.Where(x => x.Id.Equals(url)).First();
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }            

        }

        /// <summary>
        /// Tries each server in turn and stops at the first one whose response deserializes to a
        /// non-null list. dateUpdate is set only then, so a failed refresh leaves the old timestamp
        /// and the next lookup tries again.
        /// </summary>
        private static async Task ActualizarListaNeuronal()
        {
            try
            {
                var lista = await getListaServidor();
                if (lista.Count == 0)
                {
                    //Si la lista de servidores está vacía la rellenamos y salimos ya que el recorrido de la lista se hace en segundo plano, nos volveremos a acordar en la próxima actualizacion que leamos esta lista
                    await InicializarApp();
                    return;
                }
                else
                {
                    foreach (var item in lista)
                    {
                        // Example: an address with scheme http: and path segment /appTV/ becomes
                        // one with https: and /engine/, with ?v= followed by getVersion()
                        // appended.
                        var url = new Uri(item.Nombre.Replace("http:", "https:").Replace("/appTV/", "/engine/") + "?v=" + getVersion());
                        try
                        {
                            // When accesoListaPublica is false no server is contacted, the cache
                            // stays as it was and the loop simply moves on.
                            if (PrineTor.Helpers.Settings.accesoListaPublica)
                            {
                                string lista_neuronal = await Utilidades.WebPostNeuronal(url);
                                listaRemota = JsonConvert.DeserializeObject<List<RowLogic>>(lista_neuronal);
                                if (listaRemota != null)
                                {
                                    dateUpdate = DateTime.Now;
                                    return;
                                }
                            }
                        }
                        catch (Exception) { }
                    }
                }
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Añade una lista DVBI a la lista de canales.
        /// </summary>
        /// <param name="nombre">Nombre de la lista</param>
        /// <param name="url">URl de la lista</param>
        /// <param name="dat">Datos que se desean añadir</param>
        /// <returns>Devuelve TRUE si se guarda bién o FALSO si no se guarda y salta un cuadro de diálogo</returns>
        public static async Task<bool> GuardarListaDVBI(String nombre, String url, ServiceList dat)
        {
            // The Listas row is inserted first, and its ID is read back from the object and used
            // as IDLista for every imported channel. Any exception shows the unexpected-problem
            // dialog and returns false.
            SQLiteAsyncConnection db = getDb();
            try
            {
                Listas laLista = new Listas();
                laLista.Nombre = nombre;
                laLista.Url = url;

                await db.CreateTableAsync<Listas>().ConfigureAwait(false);
                await db.InsertAsync(laLista).ConfigureAwait(false);

                int idlista = laLista.ID;

                await db.CreateTableAsync<CanList>().ConfigureAwait(false);

                List<CanList> listaCanalesDVBI = new List<CanList>();

                // Each DVB-I service becomes one channel row; services without a playable URI are
                // skipped.
                foreach (var s in dat.Service)
                {
                    CanList canDVBI = new CanList();
                    canDVBI.IDLista = idlista;

                    canDVBI.Nombre = s.ServiceName;
                    canDVBI.Alias = s.ServiceName;
                    canDVBI.Visibilidad = true;
                    // A logo is used only when the whole RelatedMaterial to MediaUri.Text chain is
                    // present; otherwise the channel gets the "/logos/privadas.png" image and an
                    // empty UrlLogo.
                    if (s.RelatedMaterial != null && s.RelatedMaterial.MediaLocator != null && s.RelatedMaterial.MediaLocator.MediaUri != null && s.RelatedMaterial.MediaLocator.MediaUri.Text != null)
                    {
                        canDVBI.Imagen = s.RelatedMaterial.MediaLocator.MediaUri.Text;
                        canDVBI.UrlLogo = s.RelatedMaterial.MediaLocator.MediaUri.Text;
                    }
                    else
                    {
                        canDVBI.Imagen = "/logos/privadas.png";
                        canDVBI.UrlLogo = "";
                    }

                    if (s.ServiceInstance != null && s.ServiceInstance.DASHDeliveryParameters != null && s.ServiceInstance.DASHDeliveryParameters.UriBasedLocation != null && s.ServiceInstance.DASHDeliveryParameters.UriBasedLocation.URI != null)
                    {
                        canDVBI.Url = s.ServiceInstance.DASHDeliveryParameters.UriBasedLocation.URI;
                    }
                    else
                    {
                        canDVBI.Url = "";
                        System.Diagnostics.Debug.WriteLine("URI Missing-========> " + canDVBI.Nombre);
                        // The service is written to debug output and skipped, so it is never
                        // inserted.
                        continue;
                    }

                    // Imported channels are stored as public, so crearXMLBackup writes them under
                    // publicas rather than privadas.
                    canDVBI.Public = true;
                    
                    // Defaults for the remaining fields match those the backup writers use for
                    // missing values ("Unknown", "null", "tv" and empty text).
                    canDVBI.Pais = "Unknown";
                    canDVBI.Categoria = "Unknown";

                    canDVBI.EPG = "null";
                    canDVBI.Datos = "";
                    canDVBI.Tipo = "tv";
                    canDVBI.UrlCarta = "";
                    canDVBI.DescCarta = "";                    
                    canDVBI.Player = 6;

                    listaCanalesDVBI.Add(canDVBI);
                }

                // The second argument runs the insert in a single transaction, so the channel rows
                // are added all together or not at all.
                await db.InsertAllAsync(listaCanalesDVBI, true).ConfigureAwait(false);

                // The flags are set before syncOnedrive runs, so the sync sees an upload request
                // and no download.
                subirOnedrive = true;
                bajarOnedrive = false;
                
                await syncOnedrive(false);//Subimos el cambio a Onedrive

                return true;
            }
            catch (Exception e)
            {
                await Utilidades.ShowDialog(AppResources.DialogoProblemaNoEsperado, "DVBI");
                return false;
            }

        }

        /// <summary>
        /// Extracts the image entries of the archive into the private icon folder and records each
        /// one under the package name. The ask variable stays true while no duplicates are found
        /// and becomes false once an existing file is skipped.
        /// </summary>
        internal static async Task SaveNewPackageFotos(ZipArchive zip, string name)
        {
            bool ask = true;
            try
            {
                var db = getDb();
                await db.CreateTableAsync<LogoPaquete>().ConfigureAwait(false);

                foreach (ZipArchiveEntry sfile in zip.Entries)
                {
                    // The name is lowercased before the extension check, so "Logo.PNG" matches
                    // ".png"; the check uses Contains, not EndsWith.
                    var filemini = sfile.Name.ToLower();
                    if (filemini.Contains(".png") || filemini.Contains(".jpg") || filemini.Contains(".jpeg") || filemini.Contains(".bmp"))
                    {
                        try
                        {
                            var rutFile = DependencyService.Get<IFile>().rutaIconPrivado(sfile.Name);

                            // An icon whose file already exists is neither overwritten nor
                            // recorded again under this package.
                            if (File.Exists(rutFile))
                            {
                                //Then don't do anything because someone has the same icon
                                ask = false;
                                continue;
                            }
                            // The overwrite flag is true, but files that already exist were
                            // skipped above, so in practice this creates a new file.
                            ZipFileExtensions.ExtractToFile(sfile, rutFile, true);

                            // The row is inserted only after extraction succeeds; a failure on one
                            // entry is swallowed and the loop goes on with the next.
                            await db.InsertAsync(new LogoPaquete { IDPaquete  = name, isLocal = true, isOnedrive = false, NameFile = sfile.Name }).ConfigureAwait(false);
                        }
                        catch (Exception) { }
                    }
                }

                // A single dialog is shown however many duplicates were skipped. The call is
                // dispatched to the main thread and not awaited.
                if (!ask)
                {
                    MainThread.InvokeOnMainThreadAsync(() => { Utilidades.ShowDialog(AppResources.LogosDuplicados, "TV Online Univ"); });
                }

                // Icons are uploaded once, after all entries have been processed.
                if (Estadisticas.leerOneDrive())
                {
                    await NubeOneDrive.Instance.UploadIcons();
                }
                
            }
            catch (Exception)
            {
                // Reached when table creation or reading the archive fails. It shows the error
                // dialog and then calls CleanBadUploadsIcons.
                MainThread.InvokeOnMainThreadAsync(() => { Utilidades.ShowDialog(AppResources.ErrorSaveLogos , "TV Online Univ"); });
                CleanBadUploadsIcons();
            }
        }

        /// <summary>
        /// Copies one picked image into the private icon folder and records it under the package
        /// name. If the file already exists, the duplicate dialog is awaited and the method returns
        /// before any OneDrive upload.
        /// </summary>
        internal static async Task SaveNewFotos(FileResult fileZip, string name)
        {
            try
            {
                SQLiteAsyncConnection db = getDb();
                await db.CreateTableAsync<LogoPaquete>().ConfigureAwait(false);

                var filemini = fileZip.FileName.ToLower();
                // Files whose lowercased name contains none of the image extensions are ignored,
                // but the OneDrive upload below still runs.
                if (filemini.Contains(".png") || filemini.Contains(".jpg") || filemini.Contains(".jpeg") || filemini.Contains(".bmp"))
                {
                    try
                    {
                        var rutFile = DependencyService.Get<IFile>().rutaIconPrivado(fileZip.FileName);

                        //If file exist then don't copy and continue
                        if (File.Exists(rutFile))
                        {
                            await Utilidades.ShowDialog(AppResources.LogosDuplicados, "TV Online Univ");
                            return;
                        }

                        // The source stream is copied synchronously into the destination file
                        // before the row is inserted, so a failed copy leaves no row.
                        using var streamRead = await fileZip.OpenReadAsync();
                        using var fileDestination = File.OpenWrite(rutFile);
                        streamRead.CopyTo(fileDestination);
                        fileDestination.Flush();
                        fileDestination.Dispose();
                        streamRead.Dispose();

                        await db.InsertAsync(new LogoPaquete { IDPaquete = name, isLocal = true, isOnedrive = false, NameFile = fileZip.FileName }).ConfigureAwait(false);
                    }
                    catch (Exception e)
                    {
                    }
                }                    

                if (Estadisticas.leerOneDrive())
                {
                    await NubeOneDrive.Instance.UploadIcons();
                }
            }
            catch (Exception e)
            {
                MainThread.InvokeOnMainThreadAsync(() => { Utilidades.ShowDialog(AppResources.ErrorSaveLogos, "TV Online Univ"); });
                CleanBadUploadsIcons();
            }
            
        }

        /// <summary>
        /// Only inserts the given row; no file is copied and nothing is uploaded to OneDrive.
        /// </summary>
        internal static async Task SaveNewFotos(LogoPaquete icon)
        {
            try
            {
                var db = getDb();
                await db.CreateTableAsync<LogoPaquete>().ConfigureAwait(false);
                await db.InsertAsync(icon).ConfigureAwait(false);

            }
            catch (Exception)
            {
                MainThread.InvokeOnMainThreadAsync(() => { Utilidades.ShowDialog(AppResources.ErrorSaveLogos, "TV Online Univ"); });
                CleanBadUploadsIcons();
            }

        }

        /// <summary>
        /// Returns each distinct IDPaquete once, mapped into LogoPaqueteFiltro by the column name.
        /// Any error returns an empty list.
        /// </summary>
        internal static async Task<List<LogoPaqueteFiltro>> ReadPacksFotos()
        {
            try
            {
                var db = getDb();
                await db.CreateTableAsync<LogoPaquete>().ConfigureAwait(false);

                string deleteStatement = "Select distinct IDPaquete from LogoPaquete";
                return await db.QueryAsync<LogoPaqueteFiltro>(deleteStatement).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                return new List<LogoPaqueteFiltro>();
            }
            
        }

        internal static async Task<List<LogoPaquete>> ReadFotosFromPack(string id)
        {
            try
            {
                SQLiteAsyncConnection db = getDb();
                await db.CreateTableAsync<LogoPaquete>().ConfigureAwait(false);

                // The ? placeholder binds id as a parameter, so the value is not concatenated into
                // the SQL.
                string deleteStatement = "Select * from LogoPaquete where IDPaquete = ?";
                return await db.QueryAsync<LogoPaquete>(deleteStatement, id).ConfigureAwait(false);
            }
            catch (Exception)
            {
                return new List<LogoPaquete>();
            }
            
        }
        /// <summary>
        /// The overload without an id returns every LogoPaquete row, and an empty list on error.
        /// </summary>
        internal static async Task<List<LogoPaquete>> ReadFotosFromPack()
        {
            try
            {
                SQLiteAsyncConnection db = getDb();
                await db.CreateTableAsync<LogoPaquete>().ConfigureAwait(false);
                string deleteStatement = "Select * from LogoPaquete";
                return await db.QueryAsync<LogoPaquete>(deleteStatement).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                return new List<LogoPaquete>();
            }
            
        }

        /// <summary>
        /// The rows are read first so their file names are known; then the files are deleted, the
        /// rows are removed, and finally the icons are deleted from OneDrive using the list read at
        /// the start. On any exception, files already deleted stay deleted, CleanBadUploadsIcons
        /// runs and false is returned.
        /// </summary>
        internal static async Task<bool> DeleteFotosFromPack(string id)
        {
            try
            {
                SQLiteAsyncConnection db = getDb();
                await db.CreateTableAsync<LogoPaquete>().ConfigureAwait(false);

                string deleteStatement = "Select * from LogoPaquete where IDPaquete = ?";

                var listIcons = await db.QueryAsync<LogoPaquete>(deleteStatement, id).ConfigureAwait(false);

                if (listIcons != null)
                {
                    foreach (var icon in listIcons)
                    {
                        var filemini = icon.NameFile;
                        
                        var rutFile = DependencyService.Get<IFile>().rutaIconPrivado(filemini);
                        // Files that are already missing are skipped, so a partly cleaned package
                        // can still be deleted.
                        if (File.Exists(rutFile))
                        {
                            File.Delete(rutFile);
                        }
                    }
                }


                deleteStatement = "delete from LogoPaquete where IDPaquete = ?";
                await db.ExecuteAsync(deleteStatement, id).ConfigureAwait(false);

                if (Estadisticas.leerOneDrive())
                {
                    // The list read before the delete statement is used here, because the rows are
                    // gone from the table by now.
                    foreach(var item in listIcons)
                        await NubeOneDrive.Instance.DeleteIcons(item);
                }

                return true;
            }
            catch (Exception e)
            {
                CleanBadUploadsIcons();
                return false;
            }            
        }

    }
}
