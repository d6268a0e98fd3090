namespace Xamarin.DataModel
{
    /// <summary>
    /// Logo propio de un canal privado.
    /// </summary>
    public class ImagePrivada
    {
        public string RutaFile { get; set; }
    }
}
