namespace Xamarin.DataModel
{
    /// <summary>
    /// Video a la carta de un canal.
    /// </summary>
    public class VoDGeneric
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string Imagen { get; set; }
        public string Url { get; set; }
    }
}
