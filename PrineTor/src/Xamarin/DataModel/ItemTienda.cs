namespace Xamarin.DataModel
{
    /// <summary>
    /// Servicio de listas que ofrece la tienda.
    /// </summary>
    public class ItemTienda
    {
        public string Titulo { get; set; }
        public string Descripcion { get; set; }
        public string Live { get; set; }
        public string VoD { get; set; }
        public string webCompraOficial { get; set; }
        public string UrlDirecto { get; set; }
    }
}
