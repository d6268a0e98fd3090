using System;
using System.Threading.Tasks;
using System.Windows.Input;
using PrineTor.Controls;
using PrineTor.PageXaml;
using PrineTor.Resx;
using TV_Universal;
using TVOnlinePlatform.ViewModel;
using Xamarin.Forms;
using ZXing;
using ZXing.Common;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;

namespace PrineTor.ViewModel
{
    public class ConectividadViewModel : viewModelBase
    {
        string theCode = "";

        public ConectividadViewModel()
        {
            BTremoto = new Command(() => { App.mainNav.Navigation.PushAsync(new AllDevicesRemotes()); });
            BTqr = new Command(() => { goBTqr(); });
            BTScan = new Command(() => { goBTScan(); });
            BTWriterQR = new Command(() => { _ = ajustarCodigo(TheCode); });
            BTDevicesConocidos = new Command(() => { App.mainNav.Navigation.PushAsync(new DispositivosConocidos()); });

            //mientras se muestra la pagina este dispositivo sirve sus archivos (la pagina lo para al salir)
            RedP2P.ActivarServidorHttp();
        }

        ///<summary>
        ///Muestra el codigo QR de este dispositivo
        ///</summary>
        private async void goBTqr()
        {
            try
            {
                var pagina = new ContentPage
                {
                    Title = AppResources.qrcode,
                    Content = new StackLayout
                    {
                        Children =
                        {
                            new ZXingBarcodeImageView
                            {
                                BarcodeFormat = BarcodeFormat.QR_CODE,
                                BarcodeOptions = new EncodingOptions { Width = 300, Height = 300 },
                                BarcodeValue = MyCode
                            },
                            new Label { Text = MyCode }
                        }
                    }
                };
                await App.mainNav.Navigation.PushAsync(pagina);
                //al abrir el QR Conectividad desaparece y para el servidor: sigue activo mientras se muestra el codigo
                RedP2P.ActivarServidorHttp();
            }
            catch (Exception)
            {
            }
        }

        ///<summary>
        ///Escanea el codigo QR de otro dispositivo
        ///</summary>
        private async void goBTScan()
        {
            try
            {
                var resultado = await new MobileBarcodeScanner().Scan();
                if (resultado != null)
                {
                    await ajustarCodigo(resultado.Text);
                }
            }
            catch (Exception)
            {
                await Utilidades.ShowDialog(AppResources.QRincompatible, "QR");
            }
        }

        ///<summary>
        ///El codigo (escaneado o escrito) fija el dispositivo remoto
        ///</summary>
        private async Task ajustarCodigo(string qr)
        {
            try
            {
                if (qr.Contains("tvonlineunivlocal"))
                {
                    string[] datos = qr.Replace("tvonlineunivlocal", "").Split('#');
                    RedP2P.servidor = new mensajeAnuncio { NombreDispositivo = datos[1], direccion = datos[0] };
                }
                else if (qr.Contains("tvonlineunivweb"))
                {
                    gestionweb.Instancia.AjustarID(qr.Replace("tvonlineunivweb", ""));
                    RedP2P.servidor = new mensajeAnuncio { NombreDispositivo = "--web--", direccion = "--web--" };
                }
                else
                {
                    await Utilidades.ShowDialog(AppResources.QRincompatible, "QR");
                    return;
                }
                Utilidades.setLastDevice();
                await Utilidades.ShowDialog(AppResources.OperacionCorrecta, "QR");
            }
            catch (Exception)
            {
                await Utilidades.ShowDialog(AppResources.QRincompatible, "QR");
            }
        }

        public bool Conexion3g
        {
            get
            {
                return Helpers.Settings.Conexion;
            }
            set
            {
                Helpers.Settings.Conexion = value;
                OnPropertyChanged("Conexion3g");
            }
        }

        public bool ControlRemoto
        {
            get
            {
                return Estadisticas.leerControlRemoto();
            }
            set
            {
                bool encender = value && !Helpers.Settings.controlRemoto;
                Helpers.Settings.controlRemoto = value;
                if (encender)
                {
                    RedP2P.ActivarAnuncio();
                    RedP2P.ActivarServidor();
                }
                else if (!value)
                {
                    RedP2P.DesactivarServidor();
                }
                OnPropertyChanged("ControlRemoto");
            }
        }

        public bool ShareLevel
        {
            get
            {
                return Helpers.Settings.LevelShare;
            }
            set
            {
                Helpers.Settings.LevelShare = value;
                OnPropertyChanged("ShareLevel");
            }
        }

        public string TheCode
        {
            get
            {
                return theCode;
            }
            set
            {
                theCode = value;
                OnPropertyChanged("TheCode");
            }
        }

        //codigo de este dispositivo, el que leen los demas: tvonlineunivlocal<ip>#<nombre>
        public string MyCode
        {
            get
            {
                var telefono = DependencyService.Get<dataphone>();
                return "tvonlineunivlocal" + telefono.getIP() + "#" + telefono.deviceName();
            }
        }

        public ICommand BTremoto { get; }
        public ICommand BTqr { get; }
        public ICommand BTScan { get; }
        public ICommand BTWriterQR { get; }
        public ICommand BTDevicesConocidos { get; }
    }
}
