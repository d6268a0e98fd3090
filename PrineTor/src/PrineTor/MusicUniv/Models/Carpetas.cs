/*
 * SQLite row holding a folder's Ruta under a string key.
 */
using SQLite;

namespace PrineTor.MusicUniv.Models
{
    public class Carpetas
    {
        [PrimaryKey]
        [MaxLength(2000)]
        public string ID { get; set; }
        [MaxLength(2000)]
        public string Ruta { get; set; }
    }
}
