using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.DataModel;
using YoutubeExplode;
using YoutubeExplode.Channels;
using YoutubeExplode.Common;
using YoutubeExplode.Playlists;

namespace PrineTor.DataModel
{
    /// <summary>
    /// Videos a la carta de un canal de YouTube (youtube.com/user/... o youtube.com/channel/...), de pagina en pagina.
    /// </summary>
    internal class YoutubeVoD
    {
        private static YoutubeVoD instance;
        public static YoutubeVoD Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new YoutubeVoD();
                }
                return instance;
            }
        }

        private const int porPagina = 20;
        private readonly YoutubeClient youtube = new YoutubeClient();
        //Videos subidos del ultimo canal pedido con GetByUser; GetByUserMore sigue por donde se quedo
        private IAsyncEnumerator<PlaylistVideo> subidas;

        /// <summary>
        /// Video elegido en la lista a la carta.
        /// </summary>
        public VoDGeneric VoDGeneric { get; set; }

        /// <summary>
        /// Primera pagina de videos del canal de la url; null si no se puede leer.
        /// publico y tv son los del canal de la lista (CanList.Public, Tipo "tv"): los videos del canal son los mismos.
        /// </summary>
        public async Task<List<VoDGeneric>> GetByUser(string url, bool publico, bool tv)
        {
            try
            {
                if (subidas != null)
                {
                    await subidas.DisposeAsync();
                    subidas = null;
                }
                ChannelId? id = ChannelId.TryParse(url);
                if (id == null)
                {
                    Channel canal = await youtube.Channels.GetByUserAsync(UserName.Parse(url));
                    id = canal.Id;
                }
                subidas = youtube.Channels.GetUploadsAsync(id.Value).GetAsyncEnumerator();
            }
            catch (Exception)
            {
                return null;
            }
            return await GetByUserMore(publico, tv);
        }

        /// <summary>
        /// Siguiente pagina de videos del canal pedido con GetByUser (vacia al final); null si no se puede leer.
        /// </summary>
        public async Task<List<VoDGeneric>> GetByUserMore(bool publico, bool tv)
        {
            if (subidas == null)
            {
                return null;
            }
            List<VoDGeneric> lista = new List<VoDGeneric>();
            try
            {
                while (lista.Count < porPagina && await subidas.MoveNextAsync())
                {
                    PlaylistVideo video = subidas.Current;
                    lista.Add(new VoDGeneric
                    {
                        Title = video.Title,
                        Description = video.Duration?.ToString(),
                        Imagen = video.Thumbnails.TryGetWithHighestResolution()?.Url,
                        Url = video.Url
                    });
                }
            }
            catch (Exception)
            {
                return null;
            }
            return lista;
        }
    }
}
