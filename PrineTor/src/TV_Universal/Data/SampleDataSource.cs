using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SQLite;
using TVOnlinePlatform.DataModel;
using Xamarin.DataModel;

namespace TV_Universal.Data
{
    /// <summary>
    /// Canales visibles que muestra la app (hub, favoritos, buscador, a la carta), cargados en memoria desde la tabla CanList.
    /// </summary>
    internal static class SampleDataSource
    {
        private static List<DatosCanal> canales;

        /// <summary>
        /// Actualiza las listas (publicas si el servidor lo indica, y las privadas) y recarga los canales; falla, con los canales guardados ya cargados, si no se pudieron descargar.
        /// </summary>
        public static async Task Actualizar()
        {
            bool descargada = await DatosBBDD.ActualizarListaPublica();
            await Actualizar2();
            if (!descargada && PrineTor.Helpers.Settings.accesoListaPublica)
            {
                throw new System.Net.Http.HttpRequestException(PrineTor.Resx.AppResources.HubpageDescarga);
            }
        }

        /// <summary>
        /// Recarga los canales visibles desde la base de datos.
        /// </summary>
        public static async Task Actualizar2()
        {
            SQLiteAsyncConnection db = DatosBBDD.getDb();
            await db.CreateTableAsync<CanList>().ConfigureAwait(false);
            List<CanList> lista = await db.QueryAsync<CanList>("select * from CanList where Visibilidad == 1 order by ID asc").ConfigureAwait(false);
            canales = lista.Select(c => new DatosCanal(c)).ToList();
        }

        /// <summary>
        /// Los canales aun no se han cargado.
        /// </summary>
        public static bool requireCargar()
        {
            return canales == null;
        }

        public static IEnumerable<DatosCanal> GetItemsList()
        {
            return canales ?? new List<DatosCanal>();
        }

        public static List<DatosCanal> getBuscar(string texto)
        {
            return GetItemsList().Where(c => c.Title != null && c.Title.IndexOf(texto, StringComparison.CurrentCultureIgnoreCase) >= 0).ToList();
        }

        public static IEnumerable<DatosCanal> getFavoritos()
        {
            return GetItemsList().Where(c => c.Favorito).ToList();
        }

        public static async Task<DatosCanal> GetItemAsync(string id)
        {
            if (requireCargar())
            {
                await Actualizar2();
            }
            return GetItemsList().FirstOrDefault(c => c.UniqueId == id);
        }
    }
}
