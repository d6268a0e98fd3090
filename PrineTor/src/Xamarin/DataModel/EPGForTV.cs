using System.Collections.Generic;

namespace Xamarin.DataModel
{
    /// <summary>
    /// Guia de un canal para la emision en directo: el programa actual y los siguientes.
    /// </summary>
    public class EPGForTV
    {
        public string EPG { get; set; }
        public List<DetalleEPGForTV> Items { get; set; }
    }
}
