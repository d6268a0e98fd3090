namespace Xamarin.DataModel
{
    /// <summary>
    /// Canal elegido para grabar, en este dispositivo o en uno remoto.
    /// </summary>
    public class ProgramaGrabar
    {
        public bool isLocal { get; set; }
        public CanList canal { get; set; }
    }
}
