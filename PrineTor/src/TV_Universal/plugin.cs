using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace TV_Universal
{
    /// <summary>
    /// Prepara la url de un canal para otro reproductor (gestionweb): la sigue hasta donde esta la emision y dice de que tipo es.
    /// </summary>
    class plugin
    {
        static readonly HttpClient cliente = new HttpClient();
        HttpResponseMessage respuesta;

        /// <summary>Cierra la conexion que dejo abierta procesar.</summary>
        public Task liberar()
        {
            respuesta?.Dispose();
            respuesta = null;
            return Task.CompletedTask;
        }

        /// <summary>La url final de la emision (tras las redirecciones); la misma si no es http o no responde.</summary>
        public async Task<string> procesar(string url)
        {
            if (!url.StartsWith("http"))
                return url;
            try
            {
                respuesta = await cliente.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
                return respuesta.RequestMessage.RequestUri.ToString();
            }
            catch (Exception)
            {
                return url;
            }
        }

        /// <summary>Tipo de emision: 1 HLS (m3u8), 2 video por http, 3 DASH (mpd); porDefecto para lo demas (rtmp, rtsp, udp...).</summary>
        public static int CanalEspecial(string url, int porDefecto)
        {
            string ruta = url.Split('?')[0].ToLowerInvariant();
            if (ruta.EndsWith(".m3u8"))
                return 1;
            if (ruta.EndsWith(".mpd"))
                return 3;
            if (ruta.StartsWith("http"))
                return 2;
            return porDefecto;
        }
    }
}
