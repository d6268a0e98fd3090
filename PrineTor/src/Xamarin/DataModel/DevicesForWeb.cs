namespace Xamarin.DataModel
{
    /// <summary>
    /// Dispositivo guardado en la nube (LastDate: segundos desde 1970, o ya como texto de fecha).
    /// </summary>
    public class DevicesForWeb
    {
        public string Name { get; set; }
        public string Ip { get; set; }
        public string LastDate { get; set; }
    }
}
