using System;

namespace Xamarin.DataModel
{
    /// <summary>
    /// Fila de la guia de un canal o de lo que se emite ahora.
    /// </summary>
    public class EPGCanal
    {
        public string NombreCanal { get; set; }
        public string NombrePrograma { get; set; }
        public string Fecha { get; set; }
        public string Hora { get; set; }
        public Int64 originalhora { get; set; }
        public Int64 originalhoraFin { get; set; }
    }
}
