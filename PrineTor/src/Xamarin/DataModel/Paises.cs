using SQLite;

namespace Xamarin.DataModel
{
    /// <summary>
    /// Pais de la lista publica y si se muestran sus canales.
    /// </summary>
    public class Paises
    {
        [PrimaryKey]
        public string Pais { get; set; }
        public string Logo { get; set; }
        public bool Visibilidad { get; set; }
    }
}
