using SQLite;

namespace Xamarin.DataModel
{
    /// <summary>
    /// Logo de un paquete de logos privados, guardado en la carpeta de iconos con su nombre de fichero.
    /// </summary>
    public class LogoPaquete
    {
        public string IDPaquete { get; set; }
        [PrimaryKey]
        public string NameFile { get; set; }
        public bool isLocal { get; set; }
        public bool isOnedrive { get; set; }
    }

    /// <summary>
    /// Logo de un paquete con la ruta de su imagen, para mostrarlo en una lista.
    /// </summary>
    public class LogoPaqueteB : LogoPaquete
    {
        public string Logo { get; set; }
    }

    /// <summary>
    /// Nombre de un paquete de logos (select distinct IDPaquete).
    /// </summary>
    public class LogoPaqueteFiltro
    {
        public string IDPaquete { get; set; }
    }
}
