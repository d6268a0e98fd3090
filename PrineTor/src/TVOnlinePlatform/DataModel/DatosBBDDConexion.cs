using PrineTor;
using SQLite;
using Xamarin.Forms;

namespace TVOnlinePlatform.DataModel
{
    internal partial class DatosBBDD
    {
        /// <summary>
        /// Conexion a la base de datos de canales, listas y ajustes de la app
        /// </summary>
        public static SQLiteAsyncConnection getDb()
        {
            return DependencyService.Get<ISQLite>().GetConnection("tvonline.bbdd");
        }

        /// <summary>
        /// Conexion a la base de datos de la guia de programacion
        /// </summary>
        public static SQLiteAsyncConnection getDbEPG()
        {
            return DependencyService.Get<ISQLite>().GetConnection("epg.bbdd");
        }
    }
}
