using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PrineTor;
using PrineTor.Controls;
using PrineTor.ImageUniv.Models;
using PrineTor.ImageUniv.Services;
using PrineTor.ImageUniv.Views;
using PrineTor.MusicUniv.Models;
using PrineTor.PageXaml;
using PrineTor.Resx;
using TV_Universal.grabar;
using TVOnlinePlatform.DataModel;
using Xamarin;
using Xamarin.DataModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TV_Universal
{
    /// <summary>
    /// Red entre dispositivos: anuncio por UDP (broadcast), peticiones mensajeP2P cifradas por TCP (con el archivo detras si lleva uno);
    /// ServerWeb sirve a los demas grabaciones, fotos y copias.
    /// </summary>
    public static class RedP2P
    {
        internal const int puertoTCP = 11001;
        internal const int puertoUDP = 11002;
        const string clave = "TVOnlineUnivP2P";
        const string sal = "RedP2PPrineTor";
        const int largoMaximo = 1 << 20;//un mensaje (sin el archivo que le sigue) nunca pasa de 1 MB

        public static string minombre;
        public static mensajeAnuncio servidor;
        public static ObservableCollection<mensajeAnuncio> listado = new ObservableCollection<mensajeAnuncio>();
        public static mensajeP2P paquete;
        public static CanList itemSendShare;
        public static Foto fotoSendShare;
        public static List<Cancion> cancionesSendShare;
        public static CanList ChannelVoD;
        public static ObservableCollection<Transferencias> transferencias = new ObservableCollection<Transferencias>();

        static UdpClient escuchaUDP;
        static TcpListener escuchaTCP;
        static ServerWeb web;

        static string miIP()
        {
            return DependencyService.Get<dataphone>().getIP();
        }

        /// <summary>
        /// Anuncia este dispositivo cada 5 segundos y apunta en listado los que se oyen.
        /// Se escucha en todas las direcciones (con el puerto compartido): un socket atado a una sola direccion no recibe broadcast en Linux/Android,
        /// y asi varios dispositivos de una misma maquina (127.0.0.x) y los de la red local se oyen todos; el anuncio sale desde getIP().
        /// </summary>
        public static void ActivarAnuncio()
        {
            if (escuchaUDP != null)
                return;
            try
            {
                string ip = miIP();
                UdpClient escucha = new UdpClient();
                escucha.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                escucha.Client.Bind(new IPEndPoint(IPAddress.Any, puertoUDP));
                UdpClient emisor = new UdpClient(new IPEndPoint(IPAddress.Parse(ip), 0)) { EnableBroadcast = true };
                escuchaUDP = escucha;
                Task.Run(() => escucharAnuncios(escucha, ip));
                Task.Run(() => anunciar(emisor, ip, escucha));
            }
            catch (Exception)
            {
            }
        }

        static async Task anunciar(UdpClient emisor, string ip, UdpClient escucha)
        {
            while (escuchaUDP == escucha)
            {
                try
                {
                    byte[] datos = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new mensajeAnuncio { NombreDispositivo = minombre, direccion = ip }));
                    await emisor.SendAsync(datos, datos.Length, new IPEndPoint(IPAddress.Broadcast, puertoUDP));
                }
                catch (Exception)
                {
                }
                await Task.Delay(5000);
            }
            emisor.Dispose();
        }

        static async Task escucharAnuncios(UdpClient escucha, string ip)
        {
            while (true)
            {
                UdpReceiveResult recibido = await escucha.ReceiveAsync();
                try
                {
                    mensajeAnuncio anuncio = JsonConvert.DeserializeObject<mensajeAnuncio>(Encoding.UTF8.GetString(recibido.Buffer));
                    if (anuncio.direccion == ip)
                        continue;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (!listado.Any(x => x.direccion == anuncio.direccion))
                            listado.Add(anuncio);
                    });
                }
                catch (Exception)
                {
                    //no es un anuncio
                }
            }
        }

        /// <summary>
        /// Atiende las peticiones de otros dispositivos (y sirve sus archivos por HTTP mientras tanto).
        /// </summary>
        public static void ActivarServidor()
        {
            if (escuchaTCP != null)
                return;
            try
            {
                TcpListener escucha = new TcpListener(IPAddress.Parse(miIP()), puertoTCP);
                escucha.Start();
                escuchaTCP = escucha;
                Task.Run(async () =>
                {
                    while (true)
                    {
                        TcpClient cliente = await escucha.AcceptTcpClientAsync();
                        _ = Task.Run(() => recibir(cliente));
                    }
                });
            }
            catch (Exception)
            {
            }
            ActivarServidorHttp();
        }

        /// <summary>
        /// Deja de atender peticiones y de anunciarse (lo que ActivarServidor y ActivarAnuncio pusieron en marcha).
        /// </summary>
        public static void DesactivarServidor()
        {
            escuchaTCP?.Stop();
            escuchaTCP = null;
            escuchaUDP?.Close();
            escuchaUDP = null;
        }

        public static void ActivarServidorHttp()
        {
            if (web != null)
                return;
            web = new ServerWeb();
            Task.Run(() => web.Run());
            DatosBBDD.updateWebStateIP(true);
        }

        /// <summary>
        /// Para el servidor HTTP, salvo si el dispositivo atiende peticiones (control remoto): los demas leen de el grabaciones, fotos y copias.
        /// </summary>
        public static void DesactivarServidorHttp()
        {
            if (web == null || escuchaTCP != null)
                return;
            web.parar.Cancel();
            web = null;
            DatosBBDD.updateWebStateIP(false);
        }

        public async static Task conectar(CanList canal)
        {
            itemSendShare = null;
            mensajeP2P mensaje = new mensajeP2P { peticion = "canal", canal = canal };
            if (servidor.direccion == "controlremoto")
            {
                if (!await controlRemotoNube.sendRequest(JsonConvert.SerializeObject(mensaje)))
                    await Utilidades.ShowDialog(AppResources.ProblemasAccesoDispositivo, AppResources.remote);
            }
            else if (servidor.direccion == "--web--")
                gestionweb.Instancia.reproducir(canal.Url);
            else
                await enviarServidor(servidor.direccion, mensaje, null, CancellationToken.None);
        }

        public async static Task conectarFoto(Foto foto, string archivo)
        {
            fotoSendShare = null;
            await enviarServidor(servidor.direccion, new mensajeP2P { peticion = "foto", otherContent = foto }, archivo, CancellationToken.None);
        }

        public async static Task conectarGrabar(CanList canal, TimeSpan tiempo)
        {
            await enviarServidor(servidor.direccion, new mensajeP2P { peticion = "grabar", canal = canal, otherContent = tiempo }, null, CancellationToken.None);
        }

        public async static Task conectarTransferencia(ArchivosVideo grabacion)
        {
            await transferir(servidor.direccion, new mensajeP2P { peticion = "grabacion", otherContent = grabacion },
                Path.Combine(GestorGrabaciones.carpeta, grabacion.NameFile), grabacion.Alias);
        }

        public async static Task conectarTransferencia(SendCancion envio)
        {
            await transferir(envio.IP, new mensajeP2P { peticion = "cancion", cancion = envio.cancion }, envio.cancion.Path, envio.cancion.Titulo);
        }

        /// <summary>
        /// Envia un archivo apuntandolo en transferencias mientras dura (su token lo cancela).
        /// </summary>
        static async Task transferir(string ip, mensajeP2P mensaje, string archivo, string alias)
        {
            Transferencias transferencia = new Transferencias { Alias = alias, token = new CancellationTokenSource() };
            Device.BeginInvokeOnMainThread(() => transferencias.Add(transferencia));
            await enviarServidor(ip, mensaje, archivo, transferencia.token.Token,
                porcentaje => Device.BeginInvokeOnMainThread(() => transferencia.Alias = alias + " " + porcentaje + "%"));
            Device.BeginInvokeOnMainThread(() => transferencias.Remove(transferencia));
        }

        static async Task enviarServidor(string ip, mensajeP2P mensaje, string archivo, CancellationToken token, Action<int> progreso = null)
        {
            try
            {
                await enviar(ip, mensaje, archivo, token, progreso);
            }
            catch (Exception)
            {
                if (!token.IsCancellationRequested)
                    await Utilidades.ShowDialog(AppResources.ProblemasAccesoDispositivo, AppResources.remote);
            }
        }

        /// <summary>
        /// Un envio: largo (4 bytes) y mensaje cifrado; si lleva archivo, su largo (8 bytes) y su contenido, avisando a progreso de cada nuevo porcentaje.
        /// </summary>
        static async Task enviar(string ip, mensajeP2P mensaje, string archivo, CancellationToken token, Action<int> progreso)
        {
            using (TcpClient cliente = new TcpClient())
            {
                await cliente.ConnectAsync(ip, puertoTCP, token);
                NetworkStream red = cliente.GetStream();
                byte[] datos = EncryptionHelper.Encrypt(JsonConvert.SerializeObject(mensaje), clave, sal);
                await red.WriteAsync(BitConverter.GetBytes(datos.Length), token);
                await red.WriteAsync(datos, token);
                if (archivo != null)
                {
                    using (FileStream fichero = File.OpenRead(archivo))
                    {
                        await red.WriteAsync(BitConverter.GetBytes(fichero.Length), token);
                        byte[] buffer = new byte[81920];
                        int leidos, porcentaje = -1;
                        while ((leidos = await fichero.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
                        {
                            await red.WriteAsync(buffer, 0, leidos, token);
                            int ahora = (int)(fichero.Position * 100 / fichero.Length);
                            if (progreso != null && ahora != porcentaje)
                                progreso(porcentaje = ahora);
                        }
                    }
                }
            }
        }

        static async Task recibir(TcpClient cliente)
        {
            try
            {
                using (cliente)
                {
                    NetworkStream red = cliente.GetStream();
                    byte[] largo = new byte[4];
                    await red.ReadExactlyAsync(largo);
                    int tam = BitConverter.ToInt32(largo);
                    if (tam > largoMaximo)
                        return;
                    byte[] datos = new byte[tam];
                    await red.ReadExactlyAsync(datos);
                    await atender(JsonConvert.DeserializeObject<mensajeP2P>(EncryptionHelper.Decrypt(datos, clave, sal)), red);
                }
            }
            catch (Exception)
            {
            }
        }

        static T contenido<T>(mensajeP2P mensaje)
        {
            return JToken.FromObject(mensaje.otherContent).ToObject<T>();
        }

        /// <summary>
        /// Lo que hace este dispositivo con una peticion: reproduce el canal, muestra la foto, programa la grabacion o guarda el archivo.
        /// </summary>
        internal static async Task atender(mensajeP2P mensaje, Stream red)
        {
            switch (mensaje.peticion)
            {
                case "canal":
                    paquete = mensaje;
                    Device.BeginInvokeOnMainThread(async () => await mostrar(new ItemPage(null, null, null)));
                    break;
                case "foto":
                    Foto foto = contenido<Foto>(mensaje);
                    foto.Path = Path.Combine(FileSystem.AppDataDirectory, "ImageUniv", Path.GetFileName(foto.NombreArchivo));
                    await recibirArchivo(red, foto.Path);
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        CoreImage.Instance.fotosRemote = new List<Foto> { foto };
                        CoreImage.Instance.position = 0;
                        CoreImage.Instance.origenPosition = "viewremote";
                        CoreImage.Instance.sendFoto = false;
                        await mostrar(new ViewImgVideos());
                    });
                    break;
                case "grabar":
                    DateTime inicio = DateTime.Now;
                    TimeSpan tiempo = contenido<TimeSpan>(mensaje);
                    await DatosBBDD.addTimer(new TimerGrabacionFutura
                    {
                        Id = Guid.NewGuid().ToString(),
                        Titulo = mensaje.canal.Alias + " - " + inicio.ToString("HH:mm dd/MM/yyyy") + " - " + inicio.Add(tiempo).ToString("HH:mm dd/MM/yyyy"),
                        Url = mensaje.canal.Url,
                        Datos = mensaje.canal.Datos,
                        player = mensaje.canal.Player,
                        Publico = mensaje.canal.IDLista == -1,
                        Start = Utilidades.CalcularHora(inicio),
                        Duracion = Convert.ToInt64(tiempo.TotalSeconds)
                    });
                    break;
                case "grabacion":
                    ArchivosVideo grabacion = contenido<ArchivosVideo>(mensaje);
                    await recibirArchivo(red, Path.Combine(GestorGrabaciones.carpeta, Path.GetFileName(grabacion.NameFile)));
                    grabacion.isLive = false;
                    await DatosBBDD.ActualizarGrabacion(grabacion);
                    break;
                case "cancion":
                    await recibirArchivo(red, Path.Combine(DependencyService.Get<dataphone>().GetMusicFolder(), Path.GetFileName(mensaje.cancion.NombreArchivo)));
                    break;
            }
        }

        /// <summary>
        /// Guarda el archivo que sigue al mensaje; si llega incompleto (envio cancelado) no queda nada.
        /// </summary>
        static async Task recibirArchivo(Stream red, string ruta)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ruta));
            string temporal = ruta + ".parte";
            try
            {
                byte[] largo = new byte[8];
                await red.ReadExactlyAsync(largo);
                long falta = BitConverter.ToInt64(largo);
                byte[] buffer = new byte[81920];
                using (FileStream fichero = File.Create(temporal))
                {
                    while (falta > 0)
                    {
                        int leidos = await red.ReadAsync(buffer, 0, (int)Math.Min(buffer.Length, falta));
                        if (leidos == 0)
                            throw new EndOfStreamException();
                        await fichero.WriteAsync(buffer, 0, leidos);
                        falta -= leidos;
                    }
                }
                File.Move(temporal, ruta, true);
            }
            finally
            {
                File.Delete(temporal);
            }
        }

        /// <summary>
        /// Muestra la pagina; si ya se mostraba otra igual (otro canal, otra foto) la cambia por esta.
        /// </summary>
        static async Task mostrar(Page pagina)
        {
            if (App.mainNav.CurrentPage?.GetType() == pagina.GetType())
                await App.mainNav.PopAsync();
            await App.mainNav.PushAsync(pagina);
        }
    }
}
