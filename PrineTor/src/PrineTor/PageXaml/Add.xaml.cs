/*
 * Adds content to the app from one page. The asunto picker chooses the kind of content. Choosing a
 * list file, a backup, a single icon or an icon pack opens a file picker at once and imports the
 * chosen file in Asunto_SelectedIndexChanged. Choosing a channel, a list URL, a shared URL or an
 * EPG source only changes which fields are visible, and goSave does the work when the save button
 * is pressed. Every successful path ends the same way: it sets HubPage.loadTax, awaits
 * SampleDataSource.Actualizar2, calls HubPage.actualizarVista and pops this page. Both handlers
 * compare SelectedIndex against the order of the option array built in the constructor, so that
 * array's order and the index checks must change together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using TVOnlinePlatform.DataModel;
using PrineTor.Resx;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static TVOnlinePlatform.DataModel.DatosBBDD;
using static TV_Universal.Utilidades;

namespace PrineTor.PageXaml
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Add : ContentPage
    {
        /// <summary>
        /// Options are added in array order, so the index checks elsewhere map as follows: 0
        /// ListaCanal, 1 ListaLista, 2 ListaListaFile, 3 Backup, 4 UrlShared, 5 OneIcon, 6
        /// PackIcons and 7 ProgramEPG.
        /// </summary>
        public Add()
        {
            InitializeComponent();
            Title = AppResources.Add;
            foreach (String options in new String[] { AppResources.ListaCanal, AppResources.ListaLista, AppResources.ListaListaFile, AppResources.Backup, AppResources.UrlShared,AppResources.OneIcon,AppResources.PackIcons,AppResources.ProgramEPG })
            {
                asunto.Items.Add(options);
            }
            String[] tipos = new String[] { "tv", "radio" };
            selectorTipo.ItemsSource = tipos;
            // The selected type string, "tv" by default, is passed to GuardarCanal as the
            // channel's type.
            selectorTipo.SelectedItem = "tv";
            String[] modos = new String[] { AppResources.Reproductor, AppResources.buscarEnWeb };
            selectorModo.ItemsSource = modos;
            selectorModo.SelectedIndex = 0;


            // loadEPG is async void and is not awaited, so selectorEPG fills in after the
            // constructor has returned.
            loadEPG();
            // The handler is subscribed after the items are in place, so it only reacts to
            // selections made on the populated picker.
            asunto.SelectedIndexChanged += Asunto_SelectedIndexChanged;
        }

        /// <summary>
        /// Indexes 0, 1, 4 and 7 only set the visibility of cajaCat and pass and leave the saving
        /// to goSave. Indexes 2, 3, 5 and 6 pick, read and save a file right here. Setting
        /// SelectedItem to null also raises this event with index -1, which matches no branch.
        /// </summary>
        private async void Asunto_SelectedIndexChanged(object sender, EventArgs e)
        {
           

            if (asunto.SelectedIndex == 0 )
            {
                    cajaCat.IsVisible = true;
                    // pass is shown only for index 4, because share() falls back to pass.Text as
                    // the decryption key.
                    pass.IsVisible = false;
            }
            else if(asunto.SelectedIndex == 1)
            {
                

                cajaCat.IsVisible = false;
                pass.IsVisible = false;
            }
            else if(asunto.SelectedIndex == 2)
            {
                    try 
                    {
                     // Every platform maps to null, so no type filter narrows the picker. The
                     // file-name checks after the pick decide what is accepted.
                     FilePickerFileType customFileType =
                     new FilePickerFileType(
                         new Dictionary<DevicePlatform, IEnumerable<string>>
                         {
                               { DevicePlatform.iOS, null }, // using default values, but you can use your own file extensions
                               { DevicePlatform.Android, null },
                               { DevicePlatform.UWP, null },
                               { DevicePlatform.Tizen, null },
                               { DevicePlatform.macOS, null },
                         });

                    var result = await FilePicker.PickAsync(new PickOptions
                    {
                        PickerTitle = "m3u / w3u",
                        FileTypes = customFileType
                    });
                    // A cancelled pick gives null. Clearing the selection lets the user choose the
                    // same option again and raise the event anew.
                    if (result == null)
                    {
                            asunto.SelectedItem = null;
                            return;
                    }
                    String filtro = result.FileName;
                    
                    // The whole file is read into one string before it is saved. The using
                    // declaration disposes the stream when the try block ends.
                    using var stream = await result.OpenReadAsync();
                    StreamReader reader = new StreamReader(stream);
                    string text = await reader.ReadToEndAsync();
                        // Contains is used rather than EndsWith, so "list.m3u8" takes the M3U
                        // branch. A name matching neither extension leaves the page open with no
                        // message.
                        if (filtro.Contains(".m3u"))
                        {
                            await DatosBBDD.guardarListaM3UFile(filtro, text);
                            // This is the same flag, refresh, redraw and pop sequence that ends
                            // goSave, so the hub reloads with the new list.
                            HubPage.loadTax = true;
                            await TV_Universal.Data.SampleDataSource.Actualizar2();
                            HubPage.actualizarVista();
                            await this.Navigation.PopAsync();
                            barra.IsRunning = false;
                            barra.IsVisible = false;
                        }
                        else if (filtro.Contains(".w3u"))
                        {
                            await DatosBBDD.guardarListaW3UFile(filtro, text);
                            HubPage.loadTax = true;
                            await TV_Universal.Data.SampleDataSource.Actualizar2();
                            HubPage.actualizarVista();
                            await this.Navigation.PopAsync();
                            barra.IsRunning = false;
                            barra.IsVisible = false;
                        }
                   
                    
                        
                    }
                    catch (System.Exception ex)
                    {
                        // Any failure while picking, reading or saving ends here with the generic
                        // errorFile message, and the picker is reset.
                        await ShowDialog(AppResources.errorFile, AppResources.Add);
                        asunto.SelectedItem = null;
                    }
            }
            else if (asunto.SelectedIndex == 3)
            {
                    try
                    {
                        FilePickerFileType customFileType =
                        new FilePickerFileType(
                            new Dictionary<DevicePlatform, IEnumerable<string>>
                            {
                                    { DevicePlatform.iOS, null }, // using default values, but you can use your own file extensions
                                    { DevicePlatform.Android, null },
                                    { DevicePlatform.UWP, null },
                                    { DevicePlatform.Tizen, null },
                                    { DevicePlatform.macOS, null },
                            });

                        var result = await FilePicker.PickAsync(new PickOptions
                        {
                            PickerTitle = "prinetor file",
                            FileTypes = customFileType
                        });
                        if (result == null)
                        {
                            asunto.SelectedItem = null;
                            return;
                        }
                        String filtro = result.FileName;

                        using var stream = await result.OpenReadAsync();
                        StreamReader reader = new StreamReader(stream);
                        string text = await reader.ReadToEndAsync();

                        if (filtro.Contains(".prinetor"))
                        {
                            // A false result from cargarCopia is turned into an exception, so a
                            // rejected backup shows the same errorFile dialog as a read failure.
                            if (!await DatosBBDD.cargarCopia(text))
                            {
                                throw new FormatException();
                            }
                            HubPage.loadTax = true;
                            await TV_Universal.Data.SampleDataSource.Actualizar2();
                            HubPage.actualizarVista();
                            await this.Navigation.PopAsync();
                            barra.IsRunning = false;
                            barra.IsVisible = false;
                        }
                    }
                    catch (System.Exception ex)
                    {
                        await ShowDialog(AppResources.errorFile, AppResources.Add);
                        asunto.SelectedItem = null;
                    }
            }
            else if (asunto.SelectedIndex == 4)
            {
               cajaCat.IsVisible = false;
               pass.IsVisible = true;
            }
            else if (asunto.SelectedIndex == 5)
            {
                    try 
                    {
                        FilePickerFileType customFileType =
                         new FilePickerFileType(
                             new Dictionary<DevicePlatform, IEnumerable<string>>
                             {
                               { DevicePlatform.iOS, null }, // using default values, but you can use your own file extensions
                               { DevicePlatform.Android, null },
                               { DevicePlatform.UWP, null },
                               { DevicePlatform.Tizen, null },
                               { DevicePlatform.macOS, null },
                             });

                        var result = await FilePicker.PickAsync(new PickOptions
                        {
                            PickerTitle = "icon",
                            FileTypes = customFileType
                        });
                        if (result == null)
                        {
                                asunto.SelectedItem = null;
                                return;
                        }
                        String filtro = result.FileName;
                        // The matching is case-sensitive: "photo.PNG" fails all four checks and
                        // nothing happens.
                        if (filtro.Contains(".png") || filtro.Contains(".jpg") || filtro.Contains(".jpeg") || filtro.Contains(".bmp"))
                        {
                            // The FileResult itself is passed on, not its contents, together with
                            // the fixed string "privados".
                            await SaveNewFotos(result, "privados");
                            await this.Navigation.PopAsync();
                            barra.IsRunning = false;
                            barra.IsVisible = false;
                        }

                    }
                    catch (System.Exception ex)
                    {
                        await ShowDialog(AppResources.errorFile, AppResources.Add);
                        asunto.SelectedItem = null;
                    }
            }
            else if (asunto.SelectedIndex == 6)
            {
                    try 
                    {
                        FilePickerFileType customFileType =
                         new FilePickerFileType(
                             new Dictionary<DevicePlatform, IEnumerable<string>>
                             {
                               { DevicePlatform.iOS, null }, // using default values, but you can use your own file extensions
                               { DevicePlatform.Android, null },
                               { DevicePlatform.UWP, null },
                               { DevicePlatform.Tizen, null },
                               { DevicePlatform.macOS, null },
                             });

                        var result = await FilePicker.PickAsync(new PickOptions
                        {
                            PickerTitle = "icon",
                            FileTypes = customFileType
                        });
                        if (result == null)
                        {
                                asunto.SelectedItem = null;
                                return;
                        }
                        String filtro = result.FileName;
                        if (filtro.Contains(".zip"))
                        {
                            // The using statement covers only the SaveNewPackageFotos call, so the
                            // archive and its stream are disposed before the page is popped.
                            using (var zip = new System.IO.Compression.ZipArchive(await result.OpenReadAsync()))
                                await SaveNewPackageFotos(zip, filtro);
                            await this.Navigation.PopAsync();
                            barra.IsRunning = false;
                            barra.IsVisible = false;
                        }

                    }
                    catch (System.Exception ex)
                    {
                        await ShowDialog(AppResources.errorFile, AppResources.Add);
                        asunto.SelectedItem = null;
                    }
            }
            else if (asunto.SelectedIndex == 7)
            {
               cajaCat.IsVisible = false;
               pass.IsVisible = false;
            }
        }

        /// <summary>
        /// Channel names from ListaCanalesHub are sorted first, and then a single space is inserted
        /// at index 0 so that it stays first. For example, ["b","a"] becomes ["a","b"] and then ["
        /// ","a","b"]. Picking that blank entry makes goSave store " " as the EPG.
        /// </summary>
        private async void loadEPG()
        {
            List<String> canales = await ListaCanalesHub();
            canales.Sort();
            canales.Insert(0, " ");
            selectorEPG.ItemsSource = canales;
        }

        /// <summary>
        /// Checks the two required fields, shows the spinner and runs the branch for the selected
        /// kind. It then shares one refresh and pop tail. Any exception from a branch, including
        /// share(), reaches the catch at the end.
        /// </summary>
        async void goSave(object sender, EventArgs e)
        {
            try
            {
                // URI and Nombre are required for every kind, index 7 included. Whitespace-only
                // text passes, because only null or empty is rejected.
                if (string.IsNullOrEmpty(URI.Text) || string.IsNullOrEmpty(Nombre.Text))
                {
                    await ShowDialog(AppResources.DialogoAviso_campos, AppResources.avisoTitulo);
                }
                else
                {


                    barra.IsRunning = true;
                    barra.IsVisible = true;
                    if (asunto.SelectedIndex == 0)
                    {
                        if (selectorModo.SelectedIndex == 2)
                        {
                            URI.Text = "tvonlineuniv://" + URI.Text;
                        }
                        if (selectorModo.SelectedIndex == 1)
                        {
                            URI.Text = "tvonlineunivweb://" + URI.Text;
                        }
                        // Only an empty country becomes "Unknown". A null Text does not equal ""
                        // and is passed on unchanged.
                        if (pais.Text == "")
                        {
                            pais.Text = "Unknown";
                        }
                        // The string "null" is stored when no EPG entry is selected.
                        string epg = "null";
                            if(selectorEPG.SelectedItem != null)
                            {
                                epg = selectorEPG.SelectedItem.ToString();
                            }
                        
                        await DatosBBDD.GuardarCanal(Nombre.Text, URI.Text, cat.Text, pais.Text, epg, (String)selectorTipo.SelectedItem, urlCarta.Text);
                    }
                    else if (asunto.SelectedIndex == 1)
                    {
                        // GuardarLista runs through Task.Run. A false result becomes a
                        // FormatException, so the user sees DialogoFormatoIncorrecto2.
                        bool result = await Task.Run(async () =>
                        {
                            return await DatosBBDD.GuardarLista(Nombre.Text, URI.Text);
                        });
                        if (!result)
                        {
                            throw new FormatException();
                        }
                    }
                    else if (asunto.SelectedIndex == 4)
                    {
                        // Awaiting the Task.Run task lets any exception that share() rethrows
                        // reach goSave's catch.
                        await Task.Run(async () =>
                        {
                            await share();
                        });
                        
                    }
                    else if (asunto.SelectedIndex == 7)
                    {
                            // A false result shows EPGErroneo, but execution still continues to
                            // the shared tail below, which refreshes and pops the page.
                            bool result = await DatosBBDD.AddEPGExterno(Nombre.Text, URI.Text);
                            if (result)
                            {
                                HubPage.actualizarVista();
                            }
                            else
                            {
                                await ShowDialog(AppResources.EPGErroneo, AppResources.Add);
                            }
                            
                    }
                    else
                    {
                        // Indexes 2, 3, 5, 6 and no selection end up here, because those kinds
                        // have nothing to save from this button. The spinner is hidden here
                        // because the return skips the shared tail.
                        await ShowDialog(AppResources.SelectorAddCanal, "");
                                    barra.IsRunning = false;
                                    barra.IsVisible = false;
                        return;
                    }

                    // This runs for indexes 0, 1, 4 and 7 once their branch finishes without
                    // throwing.
                    HubPage.loadTax = true;

                    await TV_Universal.Data.SampleDataSource.Actualizar2();
                    HubPage.actualizarVista();
                    await this.Navigation.PopAsync();
                   
                    barra.IsRunning = false;
                    barra.IsVisible = false;
                    
                }

            }
            catch (Exception ex)
            {
                // Any exception is reported with one format-error message, and the spinner is
                // hidden so the page stays usable.
                await ShowDialog(AppResources.DialogoFormatoIncorrecto2, AppResources.avisoTitulo);
                barra.IsRunning = false;
                barra.IsVisible = false;
            }

        }

        /// <summary>
        /// PopAsync is not awaited, so the handler returns before the navigation completes.
        /// </summary>
        void goCancel(object sender, EventArgs e)
        {
            this.Navigation.PopAsync();
        }

        private async Task share()
        {
            try
            {
                String uri = URI.Text;
                // The prefix may appear anywhere in the text, because Contains is used and Replace
                // removes every occurrence.
                if (uri.Contains("tvonlineuniv://share/"))
                {
                    uri = uri.Replace("tvonlineuniv://share/", "");
                    string urllimpia = null;
                    try
                    {
                        urllimpia = DesCifrarUrl(uri, "YOUR_SHARE_KEY", "YOUR_SHARE_SALT");
                    }
                    catch (Exception e)
                    {
                        // If the built-in key fails, the user's pass.Text is tried with the same
                        // salt. If that also fails, urllimpia stays null and the method returns
                        // normally, so goSave still refreshes and pops.
                        try
                        {
                            urllimpia = DesCifrarUrl(uri, pass.Text, "YOUR_SHARE_SALT");
                        }
                        catch (Exception ex)
                        {
                            await ShowDialog(AppResources.urlrequierepass, "");
                        }
                    }


                    if (urllimpia != null)
                    {
                        // The decrypted text is used as the path after the 1drv.ms folder link.
                        // That link is passed through Base64Encode and embedded after "u!" in the
                        // OneDrive shares API address ending in /root.
                        urllimpia = "https://1drv.ms/f/" + urllimpia;

                        urllimpia = Base64Encode(urllimpia);
                        urllimpia = "https://api.onedrive.com/v1.0/shares/u!"+urllimpia+"/root";
                        string resultadoWeb = await WebShareOneDrive(urllimpia);
                        // A null download and a null or empty channel list both show elemtoborrado
                        // and return without saving anything.
                        if (resultadoWeb == null)
                        {

                            await ShowDialog(AppResources.elemtoborrado, "");
                            return;
                        }
                        var canales = saveXMLBackupShare(resultadoWeb);
                        if (canales == null || canales.Count == 0)
                        {

                            await ShowDialog(AppResources.elemtoborrado, "");
                            return;
                        }
                        // The stored address is the encoded API address built above, not the
                        // decrypted payload.
                        await DatosBBDD.GuardarShare(canales, Nombre.Text, urllimpia);

                    }
                }else 
                {
                    await ShowDialog(AppResources.urlnovalidashare, "");
                }
            }
            catch (Exception ex)
            {
                // Rethrowing keeps the original exception, so goSave's catch shows its
                // format-error dialog.
                throw;
            }

        }
    }
}
