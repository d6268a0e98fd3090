using SQLite;

namespace Xamarin.DataModel
{
    /// <summary>
    /// Logo propio de un canal privado.
    /// </summary>
    public class ImagePrivada
    {
        [PrimaryKey]
        public string Nombre { get; set; }
        public string RutaFile { get; set; }
    }
}
