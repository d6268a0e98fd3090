using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Graph;
using Microsoft.Graph.Drives.Item.Items.Item;
using PrineTor.Controls;
using PrineTor.Helpers;
using PrineTor.MusicUniv.Models;
using PrineTor.MusicUniv.Services;
using TV_Universal;
using Xamarin.DataModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Xamarin
{
    /// <summary>
    /// Control remoto de la musica por la cuenta Microsoft: dispositivos y peticiones viajan como archivos en la carpeta de la app
    /// en OneDrive (TVOnlineUniv/remotos). Cada dispositivo que escucha deja "{id}.prinetor" (nombre y familia) y recoge las
    /// peticiones que le llegan en la carpeta "{id}" (un archivo por peticion), las borra y las pasa a su reproductor.
    /// </summary>
    public static class controlRemotoNube
    {
        const string carpeta = "TVOnlineUniv/remotos";
        public static string deviceId;//dispositivo que se controla
        public static string deviceName;
        static bool escuchando;

        static async Task<DriveItemItemRequestBuilder> raiz()
        {
            if (!await NubeOneDrive.Instance.login())
            {
                return null;
            }
            GraphServiceClient graphClient = NubeOneDrive.Instance.graphClient;
            var drive = await graphClient.Me.Drive.GetAsync();
            return graphClient.Drives[drive.Id].Items["root"];
        }

        public static async Task<List<MSRemoto>> getDevicesMsCuenta()
        {
            List<MSRemoto> lista = new List<MSRemoto>();
            try
            {
                var root = await raiz();
                var items = await root.ItemWithPath(carpeta).Children.GetAsync();
                foreach (var item in items.Value)
                {
                    if (item.File != null && item.Name.EndsWith(".prinetor"))
                    {
                        var reader = new StreamReader(await root.ItemWithPath(carpeta + "/" + item.Name).Content.GetAsync());
                        string[] datos = (await reader.ReadToEndAsync()).Split('\n');
                        lista.Add(new MSRemoto(Path.GetFileNameWithoutExtension(item.Name), datos[0], datos[1], item.LastModifiedDateTime.Value.LocalDateTime.ToString()));
                    }
                }
            }
            catch (Exception)
            {
            }
            return lista;
        }

        public static async Task<bool> sendRequest(string command)
        {
            try
            {
                var root = await raiz();
                await root.ItemWithPath(carpeta + "/" + deviceId + "/" + DateTime.UtcNow.Ticks + ".peticion").Content.PutAsync(new MemoryStream(Encoding.UTF8.GetBytes(command)));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Este dispositivo se deja controlar mientras haya sesion en OneDrive: se anuncia y atiende sus peticiones
        /// </summary>
        public static void escuchar()
        {
            Task.Run(escucharNube);//fuera del hilo de la interfaz, que el bucle no ocupa
        }

        static async Task escucharNube()
        {
            if (escuchando || !Estadisticas.leerOneDrive())
            {
                return;
            }
            escuchando = true;
            try
            {
                if (Settings.IdRemoto == null)
                {
                    Settings.IdRemoto = Guid.NewGuid().ToString("N");
                }
                string datos = DependencyService.Get<dataphone>().deviceName() + "\n" + DeviceInfo.Model;
                var root = await raiz();
                await root.ItemWithPath(carpeta + "/" + Settings.IdRemoto + ".prinetor").Content.PutAsync(new MemoryStream(Encoding.UTF8.GetBytes(datos)));
                while (Estadisticas.leerOneDrive())
                {
                    await Task.Delay(2000);
                    try
                    {
                        var peticiones = await root.ItemWithPath(carpeta + "/" + Settings.IdRemoto).Children.GetAsync();
                        foreach (var item in peticiones.Value.OrderBy(x => x.Name))
                        {
                            var peticion = root.ItemWithPath(carpeta + "/" + Settings.IdRemoto + "/" + item.Name);
                            using var reader = new StreamReader(await peticion.Content.GetAsync());
                            string command = await reader.ReadToEndAsync();
                            await peticion.DeleteAsync();
                            MainThread.BeginInvokeOnMainThread(() => ejecutar(command));
                        }
                    }
                    catch (Exception)//sin peticiones todavia
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
            escuchando = false;
        }

        static void ejecutar(string command)
        {
            CoreMusic musica = CoreMusic.Instance;
            switch (command)
            {
                case "play": musica.playForce(); break;
                case "pausa": musica.pauseForce(); break;
                case "atras": musica.atras(); break;
                case "siguiente": musica.siguientes(); break;
                case "aleatorioon": musica.Aleatorio = true; break;
                case "aleatoriooff": musica.Aleatorio = false; break;
                case "repetiron": musica.Repetir = true; break;
                case "repetiroff": musica.Repetir = false; break;
                default:
                    try
                    {
                        _ = RedP2P.atender(Newtonsoft.Json.JsonConvert.DeserializeObject<mensajeP2P>(command), null);//canal enviado por el control remoto
                    }
                    catch (Newtonsoft.Json.JsonException)
                    {
                        //una peticion que esta version no conoce
                    }
                    break;
            }
        }
    }
}
