using System;
using SQLite;

namespace Xamarin.DataModel
{
    /// <summary>
    /// Programa de la guia publica (tabla EPG de la BBDD de EPG); las horas son segundos desde 1970 (UTC).
    /// </summary>
    public class EPG
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        [Indexed]
        public string NombreCanal { get; set; }
        public string NombrePrograma { get; set; }
        [Indexed]
        public Int64 HoraInicio { get; set; }
        public Int64 HoraFin { get; set; }
        public string Imagen { get; set; }
    }
}
