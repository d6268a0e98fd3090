/*
 * Keeps one Microsoft Graph session for the signed-in user and uses it to store the app's data in
 * that user's OneDrive, under a root folder named by key: a backup file, a shared-data file, a
 * device list and one icons folder with a subfolder per pack. login fills graphClient and userId,
 * and searchFolder finds or creates the app folder and keeps its id in folder. Most methods first
 * call login when graphClient is null and searchFolder when folder is null, then read the drive id
 * and address items relative to that folder. Other methods walk the drive's music and camera roll
 * special folders, plus folders listed in the app's databases, to build lists of audio, image and
 * video entries, and they download chosen items to local storage. Most methods catch every
 * exception and report failure as false, null or DateTimeOffset.MinValue instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Microsoft.Graph;
using Microsoft.Graph.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Helpers;
using TVOnlinePlatform.DataModel;
using System.IO;
using Xamarin.DataModel;
using PrineTor.Controls;
using PrineTor.MusicUniv.Models;
using Microsoft.Graph.Drives.Item.Items.Item.CreateLink;
using Microsoft.Graph.Me;
using Microsoft.Graph.Drives.Item.Items.Item.CreateUploadSession;
using Microsoft.Graph.Drives.Item.Items.Item.Copy;
using Microsoft.Graph.Models.ODataErrors;
using PrineTor.MusicUniv.Services;

namespace Xamarin.DataModel
{
    /// <summary>
    /// The fields below carry the session from one call to the next, so a method called before
    /// login finds graphClient null and logs in by itself.
    /// </summary>
    public class NubeOneDrive
    {
        /// <summary>
        /// Null until login succeeds, and set back to null when login fails; most methods test it
        /// to decide whether to log in first.
        /// </summary>
        internal GraphServiceClient graphClient;
        /// <summary>
        /// Filled from the Graph profile on a successful login; while it is non-null, login returns
        /// true at once without contacting Graph.
        /// </summary>
        public string userId;
        /// <summary>
        /// The user principal name from the same profile read.
        /// </summary>
        internal string email;
        /// <summary>
        /// Set to true by a successful login.
        /// </summary>
        internal bool iniciado;
        /// <summary>
        /// Exact, case-sensitive name of the app folder that searchFolder looks for and creates in
        /// the drive root.
        /// </summary>
        string key = "TVOnlineUniv";
        /// <summary>
        /// Id of the "TV Online España" folder that searchFolderOld finds under the root folder
        /// whose special-folder name contains "apps"; migrate copies from it.
        /// </summary>
        internal string folderOld;
        /// <summary>
        /// Drive item id of the app folder. Null means searchFolder has not yet succeeded;
        /// backup.prinetor, sharedall.prinetor, devices.prinetor and the icons folder are all
        /// addressed relative to this id.
        /// </summary>
        internal string folder;//NuevoDrive tvonlineuniv
        public string TokenForUser;
        public DateTimeOffset expiration;
        /// <summary>
        /// Backing field for Instance.
        /// </summary>
        private static NubeOneDrive nubestatic;

        /// <summary>
        /// Creates the shared object on first read and returns that same object on every later
        /// read.
        /// </summary>
        public static NubeOneDrive Instance
        {
            get
            {
                if (nubestatic==null) 
                {
                    nubestatic = new NubeOneDrive();
                }
                return nubestatic;
            }
        }

        /// <summary>
        /// Returns true at once when userId is already set. Otherwise it builds a client from
        /// AuthenticationHelper, reads the user's profile and registers this device in the cloud
        /// device list. On any exception it signs out and clears graphClient, userId and folder, so
        /// the next call starts from scratch, and returns false.
        /// </summary>
        public async Task<bool> login()
        {

            if (userId != null) 
            {
                return true;
            }

            try
            {
                graphClient = AuthenticationHelper.GetAuthenticatedClient();
                // Reading the profile is the first real request, so a bad or missing token fails
                // here and goes to the catch.
                var user = await graphClient.Me.GetAsync();
                userId = user.Id;
                email = user.UserPrincipalName;
                iniciado = true;
                // actualizarDispositivo catches its own errors and its result is ignored, so a
                // failed device update does not make the login fail.
                await actualizarDispositivo();
                return true;
            }
            catch (Exception)
            {
                // Clearing folder as well forces searchFolder to run again after the next
                // successful login.
                AuthenticationHelper.SignOut();
                graphClient = null;
                userId = null;
                folder = null;
                return false;
            }
        }

        /// <summary>
        /// Returns the app folder item and caches its id in folder. The root's children are scanned
        /// for a folder whose name equals key; when none is found, the folder is created under
        /// root. If reading the drive or listing root throws, creation is tried once more in the
        /// catch. Null comes back only when that second attempt also fails. Example: a root holding
        /// folders "Documents" and "TVOnlineUniv" returns the second one without creating anything.
        /// </summary>
        async Task<DriveItem> searchFolder() 
        {
            try
            { 
                Drive drive = await graphClient.Me.Drive.GetAsync();

                // Obtener el ID del drive del usuario
                string userDriveId = drive.Id;

                // Only the items in this one response are scanned; no further pages are requested.
                DriveItemCollectionResponse items = await graphClient.Drives[userDriveId].Items["root"].Children.GetAsync();
                string id = "";
                foreach (var item in items.Value)
                {
                    // Both conditions must hold, so a plain file named like key is skipped.
                    // string.Equals is ordinal here, so "tvonlineuniv" would not match.
                    if (item.Folder != null && item.Name.Equals(key))
                    {
                        id = item.Id;
                        folder = item.Id;
                        return item;
                    }
                }
                // Reached only when the loop returned nothing, so id is still empty at this point.
                if (id.Equals(""))
                {
                    var newFolder = new DriveItem
                    {
                        Name = key, // Nombre de la carpeta que deseas crear
                        Folder = new Folder()               // Indica que es una carpeta
                    };
                  // The new folder's id becomes the cached folder, so later calls in this session
                  // skip the search.
                  var result= await graphClient.Drives[userDriveId].Items["root"].Children.PostAsync(newFolder);
                    folder = result.Id;
                    return result;
                }
            }
            catch (Exception)//primera vez que se ejecuta la app no existe drive al que ligarse
            {
                // Runs when the drive read or the root listing threw. Any error during this
                // creation is swallowed, folder keeps its previous value, and the method falls
                // through to return null.
                try
                {
                    string userDriveId = (await graphClient.Me.Drive.GetAsync()).Id;
                    var newFolder = new DriveItem
                    {
                        Name = key, // Nombre de la carpeta que deseas crear
                        Folder = new Folder()               // Indica que es una carpeta
                    };
                    var resultCreate = await graphClient.Drives[userDriveId].Items["root"].Children.PostAsync(newFolder);
                    folder = resultCreate.Id;
                    return resultCreate;
                }
                catch (Exception)
                {
                }
            }
            
            return null;
        }

        /// <summary>
        /// Returns the cloud modification time of backup.prinetor in the app folder. It returns
        /// DateTimeOffset.MinValue when the file is missing, when it has no date, or on any other
        /// error, so a caller comparing dates sees a missing backup as older than any real one.
        /// </summary>
        internal async Task<DateTimeOffset> getDateLastState()
        {
            if (graphClient == null)
            {
                await login();
            }
            if (folder == null)
            {
                await searchFolder();
            }
            try
            {
                Drive drive = await graphClient.Me.Drive.GetAsync();
                string userDriveId = drive.Id;
                // ItemWithPath resolves the file name relative to the app folder item; .Value
                // throws when no date comes back, and that also ends in MinValue.
                return (await graphClient.Drives[userDriveId].Items[folder].ItemWithPath("backup.prinetor").GetAsync()).LastModifiedDateTime.Value;
            }
            catch (Exception)
            {
                return DateTimeOffset.MinValue;
            }
        }
        /// <summary>
        /// Same as getDateLastState, but for the shared-data file sharedall.prinetor.
        /// </summary>
        internal async Task<DateTimeOffset> getDateLastStateShare()
        {
            if (graphClient == null)
            {
                await login();
            }
            if (folder == null)
            {
                await searchFolder();
            }
            try
            {
                Drive drive = await graphClient.Me.Drive.GetAsync();
                string userDriveId = drive.Id;
                return (await graphClient.Drives[userDriveId].Items[folder].ItemWithPath("sharedall.prinetor").GetAsync()).LastModifiedDateTime.Value;
            }
            catch (Exception)
            {
                return DateTimeOffset.MinValue;
            }
        }

        /// <summary>
        /// Looks for a root child whose special-folder name contains "apps", then for a "TV Online
        /// España" folder inside it, and stores that folder's id in folderOld. When no "apps"
        /// special folder turns up, it posts a folder named "test" under folderOld and calls itself
        /// to search again. Every exception is swallowed.
        /// </summary>
        internal async Task searchFolderOld()
        {
            try
            {
                if (graphClient == null)
                {
                    await login();
                }

                Drive drive = await graphClient.Me.Drive.GetAsync();

                // Obtener el ID del drive del usuario
                string userDriveId = drive.Id;

                DriveItemCollectionResponse items = await graphClient.Drives[userDriveId].Items["root"].Children.GetAsync();
                string id = "";
                foreach (var item in items.Value)
                {
                    // There is no break, so when several root items match, the last one in the
                    // listing wins.
                    if (item.SpecialFolder != null && item.SpecialFolder.Name.Contains("apps"))
                    {
                        id = item.Id;
                    }
                }
                if (id.Equals(""))
                {

                    var newFolder = new DriveItem
                    {
                        Name = "test", // Nombre de la carpeta que deseas crear
                        Folder = new Folder()               // Indica que es una carpeta
                    };

                    // Realiza la solicitud para crear la carpeta
                    await graphClient.Drives[userDriveId].Items[folderOld].Children.PostAsync(newFolder);
                    // Repeats the whole search after the creation step; the return right after
                    // stops this call from going on with an empty id.
                    await searchFolderOld();
                    return;
                }
                // If this lookup throws, the catch below leaves folderOld as it was.
                var folderRef = await graphClient.Drives[userDriveId].Items[id].ItemWithPath("TV Online España").GetAsync();
                if (folderRef == null || folderRef.Folder == null)
                {
                    // This branch creates the folder but does not store its id, so folderOld keeps
                    // its previous value until a later search finds the folder.
                    await graphClient.Drives[userDriveId].Items[id].Children.PostAsync(new DriveItem() { Name = "TV Online España", Folder = new Microsoft.Graph.Models.Folder() });
                }
                else
                {
                    // Only this branch updates folderOld.
                    folderOld = folderRef.Id;
                }
            }
            catch (Exception e)
            {
                // The exception text is built and dropped; callers can tell failure only because
                // folderOld did not change.
                e.ToString();
            }
            
        }

        /// <summary>
        /// Makes a fresh local backup through crearArchivo, uploads backup.prinetor from
        /// LocalApplicationData into the app folder, and then pushes the shared-data file.
        /// sendLastStateShare runs on every path (success, failed backup, exception), but only a
        /// successful backup upload returns true, so the result says nothing about the share
        /// upload.
        /// </summary>
        internal async Task<bool> sendLastState() 
        {

            if (graphClient == null)
            {
                await login();
            }
            if (folder == null)
            {
                await searchFolder();
            }
            try
            {               
                if (await crearArchivo())
                {
                    Drive drive = await graphClient.Me.Drive.GetAsync();

                    // Obtener el ID del drive del usuario
                    string userDriveId = drive.Id;

                    // Leer el contenido del archivo y enviarlo a OneDrive
                    using var fileStream = new FileStream(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "backup.prinetor"), FileMode.Open);
                    // Only reader.BaseStream is passed on, and that is fileStream itself, so the
                    // upload sends the raw bytes of the file.
                    var reader = new StreamReader(fileStream);
                    // Content.PutAsync on a path replaces the cloud file's content, or creates the
                    // file if it is not there.
                    await graphClient.Drives[userDriveId].Items[folder].ItemWithPath("backup.prinetor").Content.PutAsync(reader.BaseStream);

                    await sendLastStateShare();
                    return true;
                }
                else
                {
                    await sendLastStateShare();
                }
            }
             catch (Exception)
            {
                await sendLastStateShare();
            }
            return false;
        }
        /// <summary>
        /// Does anything only when Estadisticas.leerShareByOneDrive() returns true; otherwise it
        /// returns false at once. It writes the local share file through crearArchivoShare and
        /// uploads it. The local source is shareall.prinetor, while the cloud copy is written as
        /// sharedall.prinetor, which is the name that getDateLastStateShare, deleteStateShare and
        /// share use.
        /// </summary>
        internal async Task<bool> sendLastStateShare()
        {
            if (TV_Universal.Estadisticas.leerShareByOneDrive()) 
            {
                if (graphClient == null)
                {
                    await login();
                }
                if (folder == null)
                {
                    await searchFolder();
                }
                try
                {
                    Drive drive = await graphClient.Me.Drive.GetAsync();
                    string userDriveId = drive.Id;
                    // A false here (backup failed) skips the upload and the method returns false.
                    if (await crearArchivoShare())
                    {
                        // Leer el contenido del archivo y enviarlo a OneDrive
                        using var fileStream = new FileStream(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "shareall.prinetor"), FileMode.Open);
                        var reader = new StreamReader(fileStream);
                        // Like the main backup, only the base file stream is uploaded, replacing
                        // any previous cloud copy.
                        await graphClient.Drives[userDriveId].Items[folder].ItemWithPath("sharedall.prinetor").Content.PutAsync(reader.BaseStream);                    
                        return true;
                    }
                }
                catch (Exception)
                {
                }
            }
            return false;
        }
        /// <summary>
        /// The opposite condition of sendLastStateShare: it acts only when sharing through OneDrive
        /// is turned off, and then deletes the cloud sharedall.prinetor. It returns true when the
        /// delete succeeds and false when sharing is still on or the delete fails, for example
        /// because the file is not there.
        /// </summary>
        internal async Task<bool> deleteStateShare()
        {
            if (!TV_Universal.Estadisticas.leerShareByOneDrive())
            {
                if (graphClient == null)
                {
                    await login();
                }
                if (folder == null)
                {
                    await searchFolder();
                }
                try
                {
                    Drive drive = await graphClient.Me.Drive.GetAsync();
                    string userDriveId = drive.Id;
                    await graphClient.Drives[userDriveId].Items[folder].ItemWithPath("sharedall.prinetor").DeleteAsync();
                    return true;
                }
                catch (Exception)
                {
                }
            }
            return false;
        }

        /// <summary>
        /// Creates a sharing link for the cloud sharedall.prinetor and returns the link's ShareId,
        /// or null on any error, including a missing file.
        /// </summary>
        internal async Task<string> share()
        {
            if (graphClient == null)
            {
                await login();
            }
            if (folder == null)
            {
                await searchFolder();
            }            
            try
            {
                Drive drive = await graphClient.Me.Drive.GetAsync();
                string userDriveId = drive.Id;
                // This only builds a request for the path; no call is made until
                // CreateLink.PostAsync below.
                var resultfile = graphClient.Drives[userDriveId].Items[folder].ItemWithPath("sharedall.prinetor");
                // In Graph createLink terms, "view" gives read-only access and "anonymous" lets
                // anyone holding the link open it without signing in.
                CreateLinkPostRequestBody per = new CreateLinkPostRequestBody()
                {
                    Type = "view",
                    Scope = "anonymous"
                };
                var result = await resultfile.CreateLink.PostAsync(per);
                // The ShareId is returned instead of the link URL; it is the identifier that the
                // Graph shares endpoint accepts.
                return result.ShareId;
            }
            catch (Exception)
            {
                return null;
            }

        }

        /// <summary>
        /// Turns any exception from DatosBBDD.backup into false, so sendLastState can tell a failed
        /// local backup from a failed upload.
        /// </summary>
        async Task<bool> crearArchivo()
        {
            try
            {
                await DatosBBDD.backup();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Same as crearArchivo, for DatosBBDD.backupShare.
        /// </summary>
        async Task<bool> crearArchivoShare()
        {
            try
            {
                await DatosBBDD.backupShare();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Downloads the cloud backup.prinetor as text and passes it to DatosBBDD.saveXMLBackup. It
        /// returns true when both steps finish and false on any error, including a missing file.
        /// </summary>
        internal async Task<bool> getLastState()
        {
            if (graphClient == null)
            {
                await login();
            }
            if (folder == null)
            {
                await searchFolder();
            }
            try
            {
                Drive drive = await graphClient.Me.Drive.GetAsync();

                // Obtener el ID del drive del usuario
                string userDriveId = drive.Id;
                var resultfile = graphClient.Drives[userDriveId].Items[folder].ItemWithPath("backup.prinetor");
                // The metadata request fails first when the file is missing, so control goes to
                // the catch before any download is attempted.
                var result=await resultfile.GetAsync();
                var stream = await resultfile.Content.GetAsync();
                // The whole content is read as one string; StreamReader decodes it as UTF-8 unless
                // a byte order mark says otherwise.
                var reader = new StreamReader(stream);
                await DatosBBDD.saveXMLBackup(await reader.ReadToEndAsync());
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        //--------------------
        internal async Task<bool> syncIcons()
        {
            // Two-way sync of icon packs with app folder/icons/<IDPaquete>/. For each local pack,
            // it makes sure the cloud pack folder exists, uploads icons still pending upload, then
            // downloads cloud icons that the pack does not yet know. After that, each cloud pack
            // folder with no local pack is downloaded in full and registered, and such a folder is
            // deleted when it has no files. An error outside the per-icon catches calls
            // DatosBBDD.CleanBadUploadsIcons and returns false.
            if (graphClient == null)
            {
                await login();
            }
            try
            {
                if (folder == null)
                {
                    await searchFolder();
                }
                Drive drive = await graphClient.Me.Drive.GetAsync();
                string userDriveId = drive.Id;

                // Lists the app folder to find the "icons" subfolder, matched by exact name and
                // only among folders.
                var listFolderCloud = await graphClient.Drives[userDriveId].Items[folder].Children.GetAsync();
                string idFolder = null;
                foreach (var item in listFolderCloud.Value) 
                {
                    if (item.Folder != null && item.Name.Equals("icons"))
                    {
                        idFolder = item.Id;
                        break;
                    }
                }
                //crear carpeta que falte
                if (idFolder == null)
                {
                    var newFolder = new DriveItem
                    {
                        Name = "icons", // Nombre de la carpeta que deseas crear
                        Folder = new Folder()               // Indica que es una carpeta
                    };
                    var result = await graphClient.Drives[userDriveId].Items[folder].Children.PostAsync(newFolder);
                    idFolder = result.Id;
                }

                // The pack folders are listed once, before the loop. Folders created inside the
                // loop are not in this list, so the second pass below does not visit them again.
                listFolderCloud = await graphClient.Drives[userDriveId].Items[idFolder].Children.GetAsync();

                // This list is used by both passes; the second pass removes entries from it as it
                // matches them.
                List<LogoPaqueteFiltro> ListPacks = await DatosBBDD.ReadPacksFotos();

                foreach (LogoPaqueteFiltro pack in ListPacks)
                {
                    string idFolderPack = null;
                    foreach (var item in listFolderCloud.Value)
                    {
                        // A pack folder matches when its name equals the pack's IDPaquete exactly.
                        if (item.Folder != null && item.Name.Equals(pack.IDPaquete))
                        {
                            idFolderPack = item.Id;
                            break;
                        }
                    }
                    //crear carpeta que falte
                    if (idFolderPack == null)
                    {
                        var newFolder = new DriveItem
                        {
                            Name = pack.IDPaquete, // Nombre de la carpeta que deseas crear
                            Folder = new Folder()               // Indica que es una carpeta
                        };
                        var result = await graphClient.Drives[userDriveId].Items[idFolder].Children.PostAsync(newFolder);
                        idFolderPack = result.Id;
                    }
                    // Only icons that the database still lists as pending upload are sent.
                    List<LogoPaquete> itemsInPack = await DatosBBDD.ReadFotosFromPackPendingUpload(pack.IDPaquete);
                    foreach (LogoPaquete ItemIcon in itemsInPack) 
                    {
                        // rutaIconPrivado, reached through the IFile dependency service, turns an
                        // icon file name into its local path.
                        string rutaIcon = Xamarin.Forms.DependencyService.Get<PrineTor.IFile>().rutaIconPrivado(ItemIcon.NameFile);
                        // Icons with no local file are skipped and their record is not updated.
                        if (File.Exists(rutaIcon)) 
                        {
                            try 
                            {
                                var iconStream = File.OpenRead(rutaIcon);
                                // The icon is stored in the pack folder under its own file name,
                                // replacing any cloud copy with that name.
                                await graphClient.Drives[userDriveId].Items[idFolderPack].ItemWithPath(ItemIcon.NameFile).Content.PutAsync(iconStream);
                                iconStream.Dispose();
                                // The flag is set and saved only after the upload succeeded; a
                                // failed upload goes to the empty catch, leaves the record as it
                                // was, and lets the loop go on with the next icon.
                                ItemIcon.isOnedrive = true;
                                await DatosBBDD.UpdateFotoFromPack(ItemIcon);
                            }
                            catch (Exception) { }
                        }
                    }

                    //leer icons de la nube y descargar igual que leer=>icons de la nube
                    var itemsInPackCloud = await graphClient.Drives[userDriveId].Items[idFolderPack].Children.GetAsync();
                    // Re-read with every icon of the pack, not only the pending ones, so that the
                    // names known locally can be matched against the cloud listing.
                    itemsInPack = await DatosBBDD.ReadFotosFromPack(pack.IDPaquete);
                    foreach (DriveItem item in itemsInPackCloud.Value) 
                    {
                        LogoPaquete itemFile = null;
                        foreach (LogoPaquete justItemsInPack in itemsInPack) 
                        {
                            // Matching is by file name. Example: cloud holds a.png and b.png and
                            // the pack knows a.png; a.png is matched and removed from the list,
                            // and b.png is downloaded and saved as a new record.
                            if (item.Name.Equals(justItemsInPack.NameFile))
                            {
                                itemFile= justItemsInPack;
                                break;
                            }
                        }

                        if (itemFile != null)
                        {
                            // Removing the match makes later lookups scan a shorter list, and the
                            // continue skips the download for a file that is already known.
                            itemsInPack.Remove(itemFile);
                            continue;
                        }

                        try
                        {
                            // Downloads the file content by cloud item id.
                            var iconStream = await graphClient.Drives[userDriveId].Items[item.Id].Content.GetAsync();
                            StreamReader reader = new StreamReader(iconStream);
                            string filenameDestinationPhysical = Xamarin.Forms.DependencyService.Get<PrineTor.IFile>().rutaIconPrivado(item.Name);
                            // File.Create overwrites any local file with the same name; the new
                            // record is saved as both local and on OneDrive.
                            var fs = File.Create(filenameDestinationPhysical);
                            await iconStream.CopyToAsync(fs);
                            await fs.FlushAsync();
                            fs.Dispose();
                            iconStream.Dispose();

                            //en bbdd
                            await DatosBBDD.SaveNewFotos(new LogoPaquete() { IDPaquete=pack.IDPaquete, isLocal=true, isOnedrive=true, NameFile=item.Name});
                        }
                        catch (Exception) { }
                    }
                    idFolderPack = null;
                }



                //revisar si no existe carpeta si existen items en la carpeta, etc
                foreach (var folder in listFolderCloud.Value)
                {
                    // Inside this loop folder is the cloud pack folder item, which hides the field
                    // of the same name.
                    LogoPaqueteFiltro itemPack = null;
                    foreach (LogoPaqueteFiltro pack in ListPacks)
                    {
                        // Pairs a cloud pack folder with a local pack by IDPaquete and folder
                        // name.
                        if (pack.IDPaquete.Equals(folder.Name))
                        {
                            itemPack = pack;
                            break;
                        }
                    }
                    if (itemPack != null)
                    {
                        // Packs that already have a cloud folder were handled in the first pass,
                        // so they are dropped here and the folder is skipped.
                        ListPacks.Remove(itemPack);
                        continue;
                    }

                    //descargar paquete y todos los logos
                    var itemsInPackCloud = await graphClient.Drives[userDriveId].Items[folder.Id].Children.GetAsync();
                    // Cloud-only pack: every file inside is downloaded under its cloud name and
                    // recorded with the folder name as IDPaquete; a failing file is skipped and
                    // the rest go on.
                    foreach (DriveItem logo in itemsInPackCloud.Value)
                    {
                        try
                        {
                            var iconStream = await graphClient.Drives[userDriveId].Items[logo.Id].Content.GetAsync();
                            StreamReader reader = new StreamReader(iconStream);
                            string filenameDestinationPhysical = Xamarin.Forms.DependencyService.Get<PrineTor.IFile>().rutaIconPrivado(logo.Name);
                            var fs = File.Create(filenameDestinationPhysical);
                            await iconStream.CopyToAsync(fs);
                            await fs.FlushAsync();
                            fs.Dispose();
                            iconStream.Dispose();

                            //en bbdd
                            await DatosBBDD.SaveNewFotos(new LogoPaquete() { IDPaquete = folder.Name, isLocal = true, isOnedrive = true, NameFile = logo.Name });
                        }
                        catch (Exception) { }
                    }
                    // An empty cloud pack folder with no local pack is removed. Example: icons/X
                    // has no files and no local pack X, so X is deleted.
                    if (itemsInPackCloud.Value.Count == 0) 
                    {
                        await graphClient.Drives[userDriveId].Items[folder.Id].DeleteAsync();                    
                    }
                }

                return true;
            }
            catch (Exception)
            {
                // Runs only for errors outside the per-icon catches, such as a failed folder
                // listing or creation.
                DatosBBDD.CleanBadUploadsIcons();
            }
            return false;
        }

        /// <summary>
        /// The upload half of syncIcons on its own: it makes sure the icons folder and pack folders
        /// exist and uploads pending icons, marking each uploaded one as on OneDrive. It returns
        /// true even when single icons failed, and false with no database cleanup when a folder
        /// step throws.
        /// </summary>
        internal async Task<bool> UploadIcons()
        {
            if (graphClient == null)
            {
                await login();
            }
            try
            {
                if (folder == null) await searchFolder();
                Drive drive = await graphClient.Me.Drive.GetAsync();
                string userDriveId = drive.Id;

                // Same lookup of the "icons" subfolder as in syncIcons, creating it when missing.
                var listFolderCloud = await graphClient.Drives[userDriveId].Items[folder].Children.GetAsync();
                string idFolder = null;
                foreach (var item in listFolderCloud.Value)
                {
                    if (item.Folder != null && item.Name.Equals("icons"))
                    {
                        idFolder = item.Id;
                        break;
                    }
                }
                //crear carpeta que falte
                if (idFolder == null)
                {
                    var newFolder = new DriveItem
                    {
                        Name = "icons", // Nombre de la carpeta que deseas crear
                        Folder = new Folder()               // Indica que es una carpeta
                    };
                    var result = await graphClient.Drives[userDriveId].Items[folder].Children.PostAsync(newFolder);
                    idFolder = result.Id;
                }

                // Pack folders under icons, listed once and looked up by pack id in the loop
                // below.
                listFolderCloud = await graphClient.Drives[userDriveId].Items[idFolder].Children.GetAsync();

                List<LogoPaqueteFiltro> ListPacks = await DatosBBDD.ReadPacksFotos();

                foreach (LogoPaqueteFiltro pack in ListPacks)
                {
                    string idFolderPack = null;
                    foreach (var item in listFolderCloud.Value)
                    {
                        if (item.Folder != null && item.Name.Equals(pack.IDPaquete))
                        {
                            idFolderPack = item.Id;
                            break;
                        }
                    }
                    //crear carpeta que falte
                    if (idFolderPack == null)
                    {
                        var newFolder = new DriveItem
                        {
                            Name = pack.IDPaquete, // Nombre de la carpeta que deseas crear
                            Folder = new Folder()               // Indica que es una carpeta
                        };
                        var result = await graphClient.Drives[userDriveId].Items[idFolder].Children.PostAsync(newFolder);
                        idFolderPack = result.Id;
                    }
                    // Pending icons whose local file is missing, or whose upload fails, stay as
                    // they were and are sent again on a later call.
                    List<LogoPaquete> itemsInPack = await DatosBBDD.ReadFotosFromPackPendingUpload(pack.IDPaquete);
                    foreach (LogoPaquete ItemIcon in itemsInPack)
                    {
                        string rutaIcon = Xamarin.Forms.DependencyService.Get<PrineTor.IFile>().rutaIconPrivado(ItemIcon.NameFile);
                        if (File.Exists(rutaIcon))
                        {
                            try
                            {
                                var iconStream = File.OpenRead(rutaIcon);
                                await graphClient.Drives[userDriveId].Items[idFolderPack].ItemWithPath(ItemIcon.NameFile).Content.PutAsync(iconStream);
                                iconStream.Dispose();
                                ItemIcon.isOnedrive = true;
                                await DatosBBDD.UpdateFotoFromPack(ItemIcon);
                            }
                            catch (Exception) { }
                        }
                    }
                    idFolderPack = null;
                }
                return true;
            }
            catch (Exception)
            {
                
            }
            return false;
        }

        /// <summary>
        /// Deletes icons/&lt;logo.IDPaquete&gt;/&lt;logo.NameFile&gt; from the cloud. It returns
        /// true when the file was deleted and also when the pack folder or the file is not there;
        /// false comes only from an exception. The icons folder is created on the way if it is
        /// missing.
        /// </summary>
        internal async Task<bool> DeleteIcons(LogoPaquete logo)
        {
            if (graphClient == null)
            {
                await login();
            }
            try
            {
                if (folder == null) await searchFolder();
                Drive drive = await graphClient.Me.Drive.GetAsync();
                string userDriveId = drive.Id;

                var listFolderCloud = await graphClient.Drives[userDriveId].Items[folder].Children.GetAsync();
                string idFolder = null;
                foreach (var item in listFolderCloud.Value)
                {
                    if (item.Folder != null && item.Name.Equals("icons"))
                    {
                        idFolder = item.Id;
                        break;
                    }
                }
                //crear carpeta que falte
                if (idFolder == null)
                {
                    var newFolder = new DriveItem
                    {
                        Name = "icons", // Nombre de la carpeta que deseas crear
                        Folder = new Folder()               // Indica que es una carpeta
                    };
                    var result = await graphClient.Drives[userDriveId].Items[folder].Children.PostAsync(newFolder);
                    idFolder = result.Id;
                }

                listFolderCloud = await graphClient.Drives[userDriveId].Items[idFolder].Children.GetAsync();


                string idFolderPack = null;
                foreach (var item in listFolderCloud.Value)
                {
                    if (item.Folder != null && item.Name.Equals(logo.IDPaquete))
                    {
                        idFolderPack = item.Id;
                        break;
                    }
                }
                // No cloud folder for this pack means there is nothing to delete, which counts as
                // success.
                if (idFolderPack == null)
                {
                    return true;
                }


                var listFolderCloudLogo = await graphClient.Drives[userDriveId].Items[idFolderPack].Children.GetAsync();

                foreach (DriveItem item in listFolderCloudLogo.Value)
                {
                    // Only the first file whose name matches is deleted, and the method returns
                    // right after.
                    if (item.Name.Equals(logo.NameFile))
                    {
                        await graphClient.Drives[userDriveId].Items[item.Id].DeleteAsync();
                        return true;
                    }
                }
                return true;
            }
            catch (Exception)
            {
                
            }
            return false;
        }
        //------



        internal async Task<List<DevicesForWeb>> getDevice()
        {
            // Reads the cloud devices.prinetor and parses it with DatosBBDD.readXMLDevices. When
            // the cloud reports itemNotFound it returns an empty list, and for any other error it
            // returns null, so callers can tell "no list yet" apart from a failed read.
            if (graphClient == null)
            {
                await login();
            }
            try
            {
                if (folder == null) 
                {
                    await searchFolder();
                }
                Drive drive = await graphClient.Me.Drive.GetAsync();

                // Obtener el ID del drive del usuario
                string userDriveId = drive.Id;



                var result = graphClient.Drives[userDriveId].Items[folder].ItemWithPath("devices.prinetor");

                // A missing file makes this metadata request throw an ODataError before any
                // content is fetched.
                var item = await result.GetAsync();
                var fs = await result.Content.GetAsync();
                var reader = new StreamReader(fs);
                return DatosBBDD.readXMLDevices(await reader.ReadToEndAsync());
            }
            catch (Exception e)
            {
                // Example: on first use the file does not exist, the error code is "itemNotFound",
                // and an empty list comes back; a network failure is not an ODataError, so the
                // result is null.
                return (e as ODataError)?.Error?.Code == "itemNotFound" ? new List<DevicesForWeb>() : null;
            }
        }

        /// <summary>
        /// Apunta este dispositivo (nombre, IP y fecha en segundos desde 1970) en la lista de dispositivos de la cuenta, o renueva su fecha, y la sube.
        /// </summary>
        async Task<bool> actualizarDispositivo()
        {
            try
            {
                // Null means a read failure other than a missing file; stopping here keeps the
                // cloud list from being replaced by one that holds only this device.
                List<DevicesForWeb> dispositivos = await getDevice();
                if (dispositivos == null)
                {
                    return false;
                }
                dataphone telefono = DependencyService.Get<dataphone>();
                string nombre = telefono.deviceName(), ip = telefono.getIP();
                dispositivos.RemoveAll(d => d.Name == nombre && d.Ip == ip);
                // LastDate holds whole seconds since 1970 in UTC, stored as a decimal string.
                dispositivos.Add(new DevicesForWeb { Name = nombre, Ip = ip, LastDate = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString() });
                // The local file must be written first, because sendDevice uploads from this file
                // and not from the list in memory.
                File.WriteAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "devices.prinetor"), DatosBBDD.writeXMLDevices(dispositivos));
                return await sendDevice();
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Uploads the local devices.prinetor into the app folder, replacing the cloud copy. It
        /// returns false when the local file is missing (FileMode.Open throws) or the upload fails.
        /// </summary>
        internal async Task<bool> sendDevice()
        {
            if (graphClient == null)
            {
                await login();
            }
            try
            {
                if (folder == null)
                {
                    await searchFolder();
                }

                Drive drive = await graphClient.Me.Drive.GetAsync();
                string userDriveId = drive.Id;

                using var fs = new FileStream(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "devices.prinetor"), FileMode.Open);
                var reader = new StreamReader(fs);
                await graphClient.Drives[userDriveId].Items[folder].ItemWithPath("devices.prinetor").Content.PutAsync(fs);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Copies the contents of the old "TV Online España" folder into the app folder, keeping
        /// item names, but only while the app folder is empty. Because of that check, a second run
        /// after something has arrived copies nothing. It returns false on any error.
        /// </summary>
        internal async Task<bool> migrate()
        {
           if (graphClient == null)
            {
                await login();
            }
            try
            {
                // A null result from searchFolder makes carpeta.Id throw below, which ends in the
                // catch and a false result.
                DriveItem carpeta = await searchFolder();

                // Fills folderOld with the source folder's id; if it stays null, the listing of
                // folderOld below fails and the method returns false.
                await searchFolderOld();

                Drive drive = await graphClient.Me.Drive.GetAsync();
                string userDriveId = drive.Id;
                // Example: an app folder that already holds backup.prinetor has a count of 1, so
                // nothing is copied and true is returned.
                if ((await graphClient.Drives[userDriveId].Items[carpeta.Id].Children.GetAsync()).Value.Count == 0)
                {
                    var folderForMigrate = await graphClient.Drives[userDriveId].Items[folderOld].Children.GetAsync();
                    foreach (var item in folderForMigrate.Value)
                    {
                        var requestBody = new CopyPostRequestBody
                        {
                            ParentReference = new ItemReference
                            {
                                DriveId = userDriveId,
                                Id = carpeta.Id
                            },
                            Name = item.Name,
                        };
                        // Graph copy requests are handled on the server after they are accepted,
                        // so true can come back before every copy has finished.
                        await graphClient.Drives[userDriveId].Items[item.Id].Copy.PostAsync(requestBody);
                    }
                }

                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }


        /// <summary>
        /// Builds the list of OneDrive audio files: everything under the Music special folder,
        /// searched recursively, plus the folders saved in BBDD.Instance.getListarOneDrive(). An
        /// isRoot entry scans the drive root recursively, and any other entry scans the folder with
        /// its ID. A file is kept when its extension is in CoreMusic.audioExtensions. Any error
        /// gives null.
        /// </summary>
        internal async Task<List<Archivo>> getListFiles()
        {
            if (graphClient == null)
            {
                await login();
            }
            try
            {
                Drive drive = await graphClient.Me.Drive.GetAsync();

                // Obtener el ID del drive del usuario
                string userDriveId = drive.Id;
                
                // Acceder a la carpeta de Música (Music)
                DriveItem musicFolder = await graphClient.Drives[userDriveId].Special["music"].GetAsync();
                var items=await graphClient.Drives[userDriveId].Items[musicFolder.Id].Children.GetAsync();
                List<Archivo> lista=new List<Archivo>();
                foreach (var itemEmpty in items.Value)
                {
                    if (itemEmpty.Folder != null)
                    {
                        // A null from a failed subfolder read makes AddRange throw, which ends in
                        // the catch and a null result for the whole list.
                        List<Archivo> listaDentro= await getMusicFolder(itemEmpty.Id);
                        lista.AddRange(listaDentro);
                    }
                    else
                    {
                        // The extension is the text after the last dot, lowercased, with a dot in
                        // front. Example: "Song.MP3" gives ".mp3"; a name with no dot, such as
                        // "README", gives ".readme".
                        string extension = "." + itemEmpty.Name.Split('.').Last().ToLower();
                        if ((CoreMusic.audioExtensions).Contains(extension))
                        {
                            Archivo archivoFile = new Archivo()
                            {
                                Name = itemEmpty.Name,
                                fileOnedrive = itemEmpty,
                                Lugar = "OneDrive"
                            };
                            lista.Add(archivoFile);
                        }
                    }
                }
                // Folders chosen and stored in the music database, each either the drive root
                // (isRoot) or a folder ID.
                var listFold = await BBDD.Instance.getListarOneDrive();
                foreach (var item in listFold)
                {
                    if (item.isRoot)
                    {
                        // The root is listed again for each isRoot entry and every subfolder under
                        // it is searched.
                        var itemRoot = await graphClient.Drives[userDriveId].Items["root"].Children.GetAsync();
                        foreach (var item2 in itemRoot.Value)
                        {
                            if (item2.Folder != null)
                            {
                                List<Archivo> listaDentro = await getMusicFolder(item2.Id);
                                lista.AddRange(listaDentro);
                            }
                            else
                            {
                                string extension = "." + item2.Name.Split('.').Last().ToLower();
                                if ((CoreMusic.audioExtensions).Contains(extension))
                                {
                                    Archivo archivoFile = new Archivo()
                                    {
                                        Name = item2.Name,
                                        fileOnedrive = item2,
                                        Lugar = "OneDrive"
                                    };
                                    lista.Add(archivoFile);
                                }
                            }
                        }
                    }
                    else
                    {
                        List<Archivo> listaDentro = await getMusicFolder(item.ID);
                        // Here the ?? turns a failed folder read into an empty list, so one bad
                        // saved folder does not cancel the whole result.
                        lista.AddRange(listaDentro ?? new List<Archivo>());
                    }
                }

                return lista;
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Depth-first search of one folder. Files from a subfolder are added when that subfolder
        /// is reached, before the siblings that come after it. It returns null on any error,
        /// including an error in a deeper level.
        /// </summary>
        async Task<List<Archivo>> getMusicFolder(string id)
        {
            if (graphClient == null)
            {
                await login();
            }
            try
            {
                Drive drive = await graphClient.Me.Drive.GetAsync();

                // Obtener el ID del drive del usuario
                string userDriveId = drive.Id;

                // Only the first page of children returned for each folder is searched.
                var items = await graphClient.Drives[userDriveId].Items[id].Children.GetAsync();
                List<Archivo> lista = new List<Archivo>();
                foreach (var itemEmpty in items.Value)
                {
                    if (itemEmpty.Folder != null)
                    {
                        List<Archivo> listaDentro = await getMusicFolder(itemEmpty.Id);
                        lista.AddRange(listaDentro);
                    }
                    else 
                    {
                        string extension = "."+itemEmpty.Name.Split('.').Last().ToLower();
                        if ((CoreMusic.audioExtensions).Contains(extension))
                        {
                            Archivo archivoFile = new Archivo()
                            {
                                Name = itemEmpty.Name,
                                fileOnedrive = itemEmpty,
                                Lugar = "OneDrive"
                            };
                            lista.Add(archivoFile);
                        }
                    }
                }

                return lista;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Downloads a file's content to MyDocuments/&lt;Name&gt;, deleting any local file with
        /// that name first. It returns the local path, or null when the download or the write
        /// fails.
        /// </summary>
        internal async Task<string> getItem(DriveItem itemDeseado)
        {
            if (graphClient == null)
            {
                await login();
            }
            try
            {
                Drive drive = await graphClient.Me.Drive.GetAsync();

                // Obtener el ID del drive del usuario
                string userDriveId = drive.Id;
                var item = await graphClient.Drives[userDriveId].Items[itemDeseado.Id].Content.GetAsync();
                

                // This local folder is a device directory and hides the field of the same name.
                string folder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);//no existe en iphone => Environment.SpecialFolder.MusicLibrary);
                string filepath = Path.Combine(folder,itemDeseado.Name);
                
                if (File.Exists(filepath)) 
                {
                    File.Delete(filepath);
                }
                var fs = File.Create(filepath);
                await item.CopyToAsync(fs);
                await fs.FlushAsync();

                // Errors while closing the streams are ignored; the data was already flushed, so
                // the returned path still points at the full file.
                try
                {
                    fs.Dispose();
                    item.Dispose();
                }
                catch (Exception)
                {                    
                }

                return filepath;                           
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Same download by item id, but into MyDocuments/MusicUniv/, creating that directory when
        /// it is missing and naming the file with the given name. It returns a FileInfo for the new
        /// file, or null on error.
        /// </summary>
        internal async Task<FileInfo> getItem(string itemDeseado,string name)
        {
            if (graphClient == null)
            {
                await login();
            }
            try
            {
                Drive drive = await graphClient.Me.Drive.GetAsync();

                // Obtener el ID del drive del usuario
                string userDriveId = drive.Id;
                var item = await graphClient.Drives[userDriveId].Items[itemDeseado].Content.GetAsync();


                string folder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "/MusicUniv/";//no existe en iphone => Environment.SpecialFolder.MusicLibrary);
                if (!System.IO.Directory.Exists(folder)) 
                {
                    System.IO.Directory.CreateDirectory(folder);
                }
                string filepath = Path.Combine(folder, name);

                if (File.Exists(filepath))
                {
                    File.Delete(filepath);
                }
                var fs = File.Create(filepath);
                await item.CopyToAsync(fs);
                await fs.FlushAsync();

                try
                {
                    fs.Dispose();
                    item.Dispose();
                }
                catch (Exception)
                {
                }
                return new FileInfo(filepath);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Fetches the item again by id and returns its Audio facet: the audio metadata Graph
        /// reports for the file. The result is null when Graph gives no such facet or on any error.
        /// </summary>
        internal async Task<Audio> getItemProperties(DriveItem itemDeseado) 
        {
            if (graphClient == null)
            {
                await login();
            }
            try
            {
                Drive drive = await graphClient.Me.Drive.GetAsync();

                // Obtener el ID del drive del usuario
                string userDriveId = drive.Id;
                // The item is requested again instead of reading itemDeseado.Audio, so the
                // metadata comes straight from the server.
                var item = await graphClient.Drives[userDriveId].Items[itemDeseado.Id].GetAsync();

                return item.Audio;
            }
            catch (Exception)
            {
                return null;
            }
        }


        /// <summary>
        /// Like getItem(DriveItem), but the target directory comes from dataphone.GetMusicFolder()
        /// in the dependency service; it returns the path or null.
        /// </summary>
        internal async Task<string> downloadItem(DriveItem itemDeseado)
        {
            if (graphClient == null)
            {
                await login();
            }
            try
            {
                Drive drive = await graphClient.Me.Drive.GetAsync();

                // Obtener el ID del drive del usuario
                string userDriveId = drive.Id;
                var item = await graphClient.Drives[userDriveId].Items[itemDeseado.Id].Content.GetAsync();
                
                string folder = DependencyService.Get<dataphone>().GetMusicFolder();
                string filepath = Path.Combine(folder, itemDeseado.Name);

                if (File.Exists(filepath))
                {
                    File.Delete(filepath);
                }
                var fs = File.Create(filepath);
                await item.CopyToAsync(fs);
                await fs.FlushAsync();

                try
                {
                    fs.Dispose();
                    item.Dispose();
                }
                catch (Exception)
                {
                }

                return filepath;
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Logs in when needed, then returns the fixed name "music", matching the Music special
        /// folder that getListFiles reads. The result does not depend on whether the login worked.
        /// </summary>
        internal async Task<string> getFolderDefault()
        {
            if (graphClient == null)
            {
                await login();
            }
            try
            {
                return "music";
            }
            catch (Exception)
            {
                return PrineTor.Resx.AppResources.noDisponible;
            }
        }
        /// <summary>
        /// Returns only the folders directly under the drive root, leaving files out, or null on
        /// error.
        /// </summary>
        internal async Task<List<DriveItem>> getFolderRoot()
        {
            if (graphClient == null)
            {
                await login();
            }
            try
            {
                Drive drive = await graphClient.Me.Drive.GetAsync();

                // Obtener el ID del drive del usuario
                string userDriveId = drive.Id;

                var items = await graphClient.Drives[userDriveId].Items["root"].Children.GetAsync();
            
                List<DriveItem> listaFolder = new List<DriveItem>();
                foreach (var item in items.Value) 
                {
                    if (item.Folder != null) 
                    { 
                        listaFolder.Add(item);
                    }
                }
                return listaFolder;
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Returns only the subfolders directly under the item with the given id, or null on error;
        /// together with getFolderRoot it lets the folder tree be walked one level at a time.
        /// </summary>
        internal async Task<List<DriveItem>> getFolderNext(string id)
        {
            if (graphClient == null)
            {
                await login();
            }
            try
            {
                Drive drive = await graphClient.Me.Drive.GetAsync();
                string userDriveId = drive.Id;

                var items = await graphClient.Drives[userDriveId].Items[id].Children.GetAsync();

                List<DriveItem> listaFolder = new List<DriveItem>();
                foreach (var item in items.Value)
                {
                    if (item.Folder != null)
                    {
                        listaFolder.Add(item);
                    }
                }
                return listaFolder;
            }
            catch (Exception)
            {
                return null;
            }
        }


        /// <summary>
        /// Logs in when needed, then returns the fixed name "CameraRoll", matching the camera roll
        /// special folder that getListFilesFotos reads.
        /// </summary>
        internal async Task<string> getFolderImageDefault()
        {if (graphClient == null)
            {
                await login();
            }
            try
            {
                return "CameraRoll";
            }
            catch (Exception)
            {
                return PrineTor.Resx.AppResources.noDisponible;
            }
        }
        /// <summary>
        /// Image-side counterpart of getListFiles: it gathers files from the camera roll special
        /// folder, searched recursively, plus the folders saved in BBDDImage. Photo extensions give
        /// IsImage true, video extensions give IsImage false, and other files are skipped. Any
        /// error gives null.
        /// </summary>
        internal async Task<List<PrineTor.ImageUniv.Models.Archivo>> getListFilesFotos()
        {
            if (graphClient == null)
            {
                await login();
            }
            try
            {
                Drive drive = await graphClient.Me.Drive.GetAsync();

                // Obtener el ID del drive del usuario
                string userDriveId = drive.Id;

                // musicFolder here holds the camera roll folder item.
                DriveItem musicFolder = await graphClient.Drives[userDriveId].
                    Special["cameraroll"].GetAsync();
                var items = await graphClient.Drives[userDriveId].Items[musicFolder.Id].Children.GetAsync();
                List<PrineTor.ImageUniv.Models.Archivo> lista = new List<PrineTor.ImageUniv.Models.Archivo>();
                foreach (var itemEmpty in items.Value)
                {
                    if (itemEmpty.Folder != null)
                    {
                        List<PrineTor.ImageUniv.Models.Archivo> listaDentro = await getFotosFolder(itemEmpty.Id);
                        lista.AddRange(listaDentro);
                    }
                    else
                    {
                        string extension = "." + itemEmpty.Name.Split('.').Last().ToLower();
                        // The photo list is checked first, so an extension found in both lists is
                        // counted as an image.
                        if ((PrineTor.ImageUniv.Services.CoreImage.fotoExtensions).Contains(extension))
                        {
                            PrineTor.ImageUniv.Models.Archivo archivoFile = new PrineTor.ImageUniv.Models.Archivo()
                            {
                                Name = itemEmpty.Name,
                                fileOnedrive = itemEmpty,
                                Lugar = "OneDrive",
                                IsImage = true
                            };
                            lista.Add(archivoFile);
                        }
                        else if ((PrineTor.ImageUniv.Services.CoreImage.videoExtensions).Contains(extension))
                        {
                            PrineTor.ImageUniv.Models.Archivo archivoFile = new PrineTor.ImageUniv.Models.Archivo()
                            {
                                Name = itemEmpty.Name,
                                fileOnedrive = itemEmpty,
                                Lugar = "OneDrive",
                                IsImage=false
                            };
                            lista.Add(archivoFile);
                        }
                    }
                }
                // Folders saved in the image database, each either the root (isRoot) or a folder
                // ID.
                var listFold = await PrineTor.ImageUniv.Services.BBDDImage.Instance.getListarOneDrive();
                foreach (var item in listFold)
                {
                    if (item.isRoot)
                    {
                        // As in getListFiles, an isRoot entry lists the drive root and searches
                        // every subfolder under it.
                        var itemRoot = await graphClient.Drives[userDriveId].Items["root"].Children.GetAsync();
                        foreach (var item2 in itemRoot.Value)
                        {
                            if (item2.Folder != null)
                            {
                                List<PrineTor.ImageUniv.Models.Archivo> listaDentro = await getFotosFolder(item2.Id);
                                lista.AddRange(listaDentro);
                            }
                            else
                            {
                                string extension = "." + item2.Name.Split('.').Last().ToLower();
                                if ((PrineTor.ImageUniv.Services.CoreImage.fotoExtensions).Contains(extension))
                                {
                                    PrineTor.ImageUniv.Models.Archivo archivoFile = new PrineTor.ImageUniv.Models.Archivo()
                                    {
                                        Name = item2.Name,
                                        fileOnedrive = item2,
                                        Lugar = "OneDrive",
                                        IsImage = true
                                    };
                                    lista.Add(archivoFile);
                                }
                                else if ((PrineTor.ImageUniv.Services.CoreImage.videoExtensions).Contains(extension))
                                {
                                    PrineTor.ImageUniv.Models.Archivo archivoFile = new PrineTor.ImageUniv.Models.Archivo()
                                    {
                                        Name = item2.Name,
                                        fileOnedrive = item2,
                                        Lugar = "OneDrive",
                                        IsImage = false
                                    };
                                    lista.Add(archivoFile);
                                }
                            }
                        }
                    }
                    else
                    {
                        List<PrineTor.ImageUniv.Models.Archivo> listaDentro = await getFotosFolder(item.ID);
                        // There is no ?? here, so one failed saved folder makes AddRange throw and
                        // the whole result becomes null.
                        lista.AddRange(listaDentro);
                    }
                }

                return lista;
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Recursive photo and video search of one folder, with the same extension rules as
        /// getListFilesFotos. It returns null on any error at any depth.
        /// </summary>
        async Task<List<PrineTor.ImageUniv.Models.Archivo>> getFotosFolder(string id)
        {
            if (graphClient == null)
            {
                await login();
            }
            try
            {
                Drive drive = await graphClient.Me.Drive.GetAsync();
                string userDriveId = drive.Id;//id del ONEDRIVE
                var items = await graphClient.Drives[userDriveId].Items[id].Children.GetAsync();
                List<PrineTor.ImageUniv.Models.Archivo> lista = new List<PrineTor.ImageUniv.Models.Archivo>();
                foreach (var itemEmpty in items.Value)
                {//directorio
                    if (itemEmpty.Folder != null)
                    {
                        // A null from a deeper level makes AddRange throw, which this method's
                        // catch turns into null.
                        List<PrineTor.ImageUniv.Models.Archivo> listaDentro =await getFotosFolder(itemEmpty.Id);
                        lista.AddRange(listaDentro);
                    }
                    else
                    {//archivo
                        string extension = "." + itemEmpty.Name.Split('.').Last().ToLower();
                        if ((PrineTor.ImageUniv.Services.CoreImage.fotoExtensions).Contains(extension))
                        {
                            PrineTor.ImageUniv.Models.Archivo archivoFile = new PrineTor.ImageUniv.Models.Archivo()
                            {
                                Name = itemEmpty.Name,
                                fileOnedrive = itemEmpty,
                                Lugar = "OneDrive",
                                IsImage = true
                            };
                            lista.Add(archivoFile);
                        }
                        else if ((PrineTor.ImageUniv.Services.CoreImage.videoExtensions).Contains(extension))
                        {
                            PrineTor.ImageUniv.Models.Archivo archivoFile = new PrineTor.ImageUniv.Models.Archivo()
                            {
                                Name = itemEmpty.Name,
                                fileOnedrive = itemEmpty,
                                Lugar = "OneDrive",
                                IsImage=false
                            };
                            lista.Add(archivoFile);
                        }
                    }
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
