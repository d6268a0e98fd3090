using Microsoft.Graph.Models;

namespace PrineTor.MusicUniv.Models
{
    /// <summary>
    /// Cancion encontrada en una carpeta local (file) o en OneDrive (fileOnedrive).
    /// </summary>
    public class Archivo
    {
        public string Name { get; set; }
        public string file { get; set; }
        public DriveItem fileOnedrive { get; set; }
        public string Lugar { get; set; }
        /// <summary>Archivo de OneDrive del que ya hay copia local</summary>
        public bool IsDescargado { get; set; }
    }
}
