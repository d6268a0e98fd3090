namespace Xamarin.DataModel
{
    /// <summary>
    /// Carpeta local mostrada en el explorador de carpetas (NameFile ".." vuelve atras).
    /// </summary>
    public class ArchivosLocales
    {
        public string NameFile { get; set; }
        public string Ruta { get; set; }
    }
}
