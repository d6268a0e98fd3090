using System.Collections.Generic;

namespace Xamarin.DataModel
{
    /// <summary>
    /// Fila de la parrilla de EPG: un canal con sus programas.
    /// </summary>
    public class EPGFullParent
    {
        public string NombreCanal { get; set; }
        public string AliasCanal { get; set; }
        public string LogoCanal { get; set; }
        public List<EPGFull> Items { get; set; }
    }
}
