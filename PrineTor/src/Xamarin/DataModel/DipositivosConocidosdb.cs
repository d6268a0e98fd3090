namespace Xamarin.DataModel
{
    /// <summary>
    /// Dispositivo de la red local con el que ya se ha conectado.
    /// </summary>
    public class DipositivosConocidosdb
    {
        public string Nombre { get; set; }
    }
}
