/*
 * SQLite row for a named list, keyed by its string ID.
 */
using System.Web;
using SQLite;

namespace PrineTor.MusicUniv.Models
{
    public class Lista
    {
        [PrimaryKey]
        public string ID { get; set; }
        [MaxLength(2000)]
        public string NombreLista { get; set; }
    }

    
}
