using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using Newtonsoft.Json;
using PrineTor.ImageUniv.Models;
using TV_Universal;
using TVOnlinePlatform.DataModel;
using Xamarin.DataModel;

namespace Xamarin.Server
{
    /// <summary>
    /// Cliente del ServerWeb de otro dispositivo (su ip, puerto ServerWeb.puerto).
    /// </summary>
    class ClientServer
    {
        static ClientServer instancia;
        public static ClientServer Instance
        {
            get
            {
                if (instancia == null)
                {
                    instancia = new ClientServer();
                }
                return instancia;
            }
        }

        readonly HttpClient cliente = new HttpClient();

        static string url(string ip)
        {
            return "http://" + ip + ":" + ServerWeb.puerto;
        }

        public async Task<List<ArchivosVideo>> getRecords(string ip)
        {
            return JsonConvert.DeserializeObject<List<ArchivosVideo>>(await cliente.GetStringAsync(url(ip) + "/records"));
        }

        /// <summary>
        /// Las fotos del otro dispositivo, cada una con su direccion en Path; null si no se puede acceder.
        /// </summary>
        public async Task<List<Foto>> GetRemoteFotoList(string ip)
        {
            try
            {
                List<Foto> fotos = JsonConvert.DeserializeObject<List<Foto>>(await cliente.GetStringAsync(url(ip) + "/fotos"));
                foreach (Foto foto in fotos)
                {
                    foto.Path = url(ip) + "/fotos/item/" + Uri.EscapeDataString(foto.ID);
                }
                return fotos;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Envia la copia de seguridad de este dispositivo al otro, que la carga.
        /// </summary>
        public async Task<bool> SendRemoteBackup(string ip)
        {
            XmlDocument backup = await DatosBBDD.crearXMLBackup();
            HttpResponseMessage respuesta = await cliente.PostAsync(url(ip) + "/backup", new StringContent(backup.OuterXml, Encoding.UTF8, "application/xml"));
            return respuesta.IsSuccessStatusCode;
        }

        /// <summary>
        /// Trae la copia de seguridad del otro dispositivo y la carga en este.
        /// </summary>
        public async Task<bool> GetRemoteBackup(string ip)
        {
            HttpResponseMessage respuesta = await cliente.GetAsync(url(ip) + "/backup");
            if (!respuesta.IsSuccessStatusCode)
                return false;
            await DatosBBDD.saveXMLBackup(await respuesta.Content.ReadAsStringAsync());
            return true;
        }
    }
}
