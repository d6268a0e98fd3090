using System;

namespace Xamarin.DataModel
{
    /// <summary>
    /// Detalle de un programa de la guia.
    /// </summary>
    public class EPGDetalle
    {
        public string NombreCanal { get; set; }
        public string NombrePrograma { get; set; }
        public Int64 HoraInicio { get; set; }
        public Int64 HoraFin { get; set; }
        public string Descripcion { get; set; }
        public string Imagen { get; set; }
    }
}
