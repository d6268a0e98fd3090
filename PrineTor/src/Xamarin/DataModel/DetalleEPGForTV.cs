namespace Xamarin.DataModel
{
    /// <summary>
    /// Programa de la guia para la emision en directo.
    /// </summary>
    public class DetalleEPGForTV
    {
        public string Nombre { get; set; }
        public string Inicio { get; set; }
        public string Fin { get; set; }
        public int Progreso { get; set; }
        public string Imagen { get; set; }
    }
}
