using System;
using SQLite;

namespace Xamarin.DataModel
{
    /// <summary>
    /// Programa leido de una guia XMLTV externa (tabla EPGExternoXMLTV); las horas son segundos desde 1970 (UTC).
    /// </summary>
    public class EPGExternoXMLTV
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        [Indexed]
        public string NombreCanal { get; set; }
        [Indexed]
        public string Alias { get; set; }
        public string NombrePrograma { get; set; }
        [Indexed]
        public Int64 HoraInicio { get; set; }
        public Int64 HoraFin { get; set; }
        public string Imagen { get; set; }
        public string Descripcion { get; set; }
        /// <summary>
        /// Url de la guia externa (EPGExterno.Url) de la que sale el programa.
        /// </summary>
        [Indexed]
        public string Origen { get; set; }
    }
}
