using SQLite;

namespace Xamarin.DataModel
{
    /// <summary>
    /// Guia XMLTV externa dada de alta por el usuario (tabla EPGExterno).
    /// </summary>
    public class EPGExterno
    {
        public string Name { get; set; }
        [PrimaryKey]
        public string Url { get; set; }
    }
}
