namespace Xamarin.DataModel
{
    /// <summary>
    /// Fila de la lista neuronal del servidor.
    /// </summary>
    public class RowLogic
    {
        public string Id { get; set; }
    }
}
