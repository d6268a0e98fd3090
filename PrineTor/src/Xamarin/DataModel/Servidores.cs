using SQLite;

namespace Xamarin.DataModel
{
    /// <summary>
    /// Direccion de un servidor de listas.
    /// </summary>
    public class Servidores
    {
        [PrimaryKey]
        public string Nombre { get; set; }
    }
}
