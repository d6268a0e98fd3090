using SQLite;

namespace Xamarin.DataModel
{
    /// <summary>
    /// Lista de canales añadida por el usuario (Url "file" = cargada de un fichero).
    /// </summary>
    public class Listas
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string Nombre { get; set; }
        public string Url { get; set; }
        public bool IsPublic { get; set; }
    }
}
