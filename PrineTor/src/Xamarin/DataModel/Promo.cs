namespace Xamarin.DataModel
{
    /// <summary>
    /// Respuesta del servidor a un cupon: tipo ("EPGExtend", "Anuncios", "combo" o "error") y dias.
    /// </summary>
    public class Promo
    {
        public string tipo { get; set; }
        public int cantidad { get; set; }
    }
}
