/*
 * SQLite row for one song, keyed by a string ID, with file name, tags, duration, origin, a local
 * flag, and local and cloud paths; MaxLength caps Titulo at 1000 characters and the other marked
 * text columns at 2000.
 */
using System.Web;
using SQLite;

namespace PrineTor.MusicUniv.Models
{
    public class Cancion
    {

        [PrimaryKey]
        public string ID { get; set; }
        [MaxLength(2000)]
        public string NombreArchivo { get; set; }
        [MaxLength(1000)]
        public string Titulo { get; set; }
        [MaxLength(2000)]
        public string Artista { get; set; }
        [MaxLength(2000)]
        public string Album { get; set; }
        [MaxLength(2000)]
        public string Genero { get; set; }
        public double Duration { get; set; }
        [MaxLength(2000)]
        public string Origen { get; set; }
        public bool isLocal { get; set; }
        [MaxLength(2000)]
        public string Path { get; set; }
        [MaxLength(2000)]
        public string PathCloud { get; set; }
    }
}
