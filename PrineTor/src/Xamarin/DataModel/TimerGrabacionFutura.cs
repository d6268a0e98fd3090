using System;
using SQLite;

namespace Xamarin.DataModel
{
    /// <summary>
    /// Grabacion programada para mas tarde (tabla TimerGrabacionFutura); Start en segundos desde 1970, Duracion en segundos (0: sin limite).
    /// </summary>
    public class TimerGrabacionFutura
    {
        [PrimaryKey]
        public string Id { get; set; }
        public string Titulo { get; set; }
        public string Url { get; set; }
        public string Datos { get; set; }
        public int player { get; set; }
        public bool Publico { get; set; }
        public Int64 Start { get; set; }
        public Int64 Duracion { get; set; }
    }
}
