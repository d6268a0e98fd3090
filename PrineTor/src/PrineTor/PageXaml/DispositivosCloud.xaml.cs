/*
 * Shows a page listing devices that shared content can be sent to, and records the device the user
 * picks. The constructor sets the local device name, binds a fresh shared collection to the list
 * view, starts announcing, and adds devices fetched from the OneDrive service after login. Picking
 * a device from the list or scanning a QR code sets RedP2P.servidor and saves it as the last
 * device. It then forwards any pending shared item, songs or photo and leaves the page.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using TV_Universal;
using PrineTor.Controls;
using PrineTor.ImageUniv.Models;
using PrineTor.ImageUniv.Services;
using PrineTor.ImageUniv.Views;
using PrineTor.MusicUniv.Models;
using PrineTor.MusicUniv.Services;
using PrineTor.Resx;
using Xamarin;
using Xamarin.DataModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrineTor.PageXaml {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DispositivosCloud : ContentPage {
        public DispositivosCloud() {
            InitializeComponent();

            Title = AppResources.dispositivosTitle;
            RedP2P.minombre = DependencyService.Get<dataphone>().deviceName();
            // A new collection is created on every construction, so the binding on the next line
            // always points at the list this page fills.
            RedP2P.listado = new ObservableCollection<mensajeAnuncio>();
            listado.ItemsSource = RedP2P.listado;
            RedP2P.ActivarAnuncio();
            load();
        }

        protected override void OnAppearing() {
            base.OnAppearing();
        }

        private async Task load() {
            barra.IsVisible = true;
            barra.IsRunning = true;
            try {
                // Login is only attempted when no user id is set. Any exception is swallowed, so
                // the spinner is always hidden at the end.
                if (NubeOneDrive.Instance.userId == null)
                    await NubeOneDrive.Instance.login();
                if (NubeOneDrive.Instance.userId != null) {
                    var dispositivos = await NubeOneDrive.Instance.getDevice();
                    foreach (var i in dispositivos) {
                        // Cloud devices are appended to the same collection the list view shows,
                        // each one mapped to a name and an IP address.
                        RedP2P.listado.Add(new mensajeAnuncio { NombreDispositivo = i.Name, direccion = i.Ip });
                    }
                }
            } catch (System.Exception) {
            }

            barra.IsVisible = false;
            barra.IsRunning = false;
        }

        ///<summary>
        ///Escanea un código QR para conectar con un dispositivo
        ///</summary>
        private async void AppBarButton_Click2(object sender, EventArgs e) {
            try {
                qrcode codigo = new qrcode();
                var qr = await codigo.scanQR();
                if (qr.Contains("tvonlineunivlocal"))
                {
                    qr = qr.Replace("tvonlineunivlocal", "");
                    string[] datos = qr.Split('#');
                    RedP2P.servidor = new mensajeAnuncio {NombreDispositivo = datos[1], direccion = datos[0]};
                    if (RedP2P.servidor == null)
                        return;
                    Utilidades.setLastDevice();
                    if (RedP2P.itemSendShare != null)
                        RedP2P.conectar(RedP2P.itemSendShare);
                    Navigation.PopAsync();
                } else if (qr.Contains("tvonlineunivweb")) {
                    // For web codes, the text after the marker is handed to gestionweb as its ID,
                    // and the server gets the placeholder "--web--" for both name and address.
                    qr = qr.Replace("tvonlineunivweb", "");
                    gestionweb.Instancia.AjustarID(qr);
                    RedP2P.servidor = new mensajeAnuncio {
                        NombreDispositivo = "--web--", direccion = "--web--"
                    };
                    if (RedP2P.servidor == null)
                        return;
                    Utilidades.setLastDevice();
                    if (RedP2P.itemSendShare != null)
                        RedP2P.conectar(RedP2P.itemSendShare);
                    Navigation.PopAsync();
                } else
                    Utilidades.ShowDialog(AppResources.QRincompatible, "QR");

                Utilidades.setLastDevice();
            } catch (Exception) {
                Utilidades.ShowDialog(AppResources.QRincompatible, "QR");
            }
        }

        private void Listado_ItemSelected(object sender, SelectedItemChangedEventArgs e) {
            var dispositivo = e.SelectedItem as mensajeAnuncio;
            if (dispositivo == null)
                return;
            // A new object is built from the selection instead of storing the selected list item
            // itself.
            RedP2P.servidor = new mensajeAnuncio {
                direccion = dispositivo.direccion, NombreDispositivo = dispositivo.NombreDispositivo
            };
            Utilidades.setLastDevice();
            if (RedP2P.itemSendShare != null)
                RedP2P.conectar(RedP2P.itemSendShare);
            if (RedP2P.cancionesSendShare != null) {
                try {
                    // Each song is queued with the chosen device's IP and name and a pending
                    // status, then ProcesarSend runs.
                    foreach (var i in RedP2P.cancionesSendShare) {
                        CoreMusic.Instance.listaCancionesEnviar.Add(new SendCancion {
                            cancion = i, IP = RedP2P.servidor.direccion, Name = RedP2P.servidor.NombreDispositivo, Status = AppResources.MusicPending
                        });
                    }

                    CoreMusic.Instance.ProcesarSend();
                } catch (Exception) {
                }
                // Cleared even when queuing failed, so the same songs are not sent again.
                RedP2P.cancionesSendShare = null;
            }

            if (RedP2P.fotoSendShare != null) {
                try {
                    // The shared photo's index in fotosBuscador becomes the viewer position. The
                    // method then returns so this page's own PopAsync below is skipped.
                    int position = CoreImage.Instance.fotosBuscador.IndexOf(RedP2P.fotoSendShare);
                    CoreImage.Instance.position = position;
                    CoreImage.Instance.origenPosition = "list";
                    App.mainNav.Navigation.PopAsync();
                    App.mainNav.PushAsync(new ViewImgVideos());
                    return;
                } catch (Exception) {
                }
            }

            // Returns to the previous page when no photo viewer was opened.
            Navigation.PopAsync();
        }
    }
}
