using System.IO;
using Microsoft.Graph.Models;

namespace PrineTor.ImageUniv.Models
{
    /// <summary>
    /// Foto o video encontrado en una carpeta local (file) o en OneDrive (fileOnedrive).
    /// </summary>
    public class Archivo
    {
        public string Name { get; set; }
        public FileInfo file { get; set; }
        public DriveItem fileOnedrive { get; set; }
        public string Lugar { get; set; }
        /// <summary>Archivo de OneDrive del que ya hay copia local</summary>
        public bool IsDescargado { get; set; }
        public bool IsImage { get; set; }
    }
}
