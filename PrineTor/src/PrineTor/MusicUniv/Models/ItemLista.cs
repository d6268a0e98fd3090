/*
 * Internal SQLite row linking a song (IDCancion) to a list (IDLista) at position IDPosicion, keyed
 * by its own ID.
 */
using System.Web;
using SQLite;

namespace PrineTor.MusicUniv.Models
{
    class ItemLista
    {
        [PrimaryKey]
        [MaxLength(2000)]
        public string ID { get; set; }
        [MaxLength(2000)]
        public string IDLista { get; set; }
        [MaxLength(2000)]
        public string IDCancion { get; set; }
        public int IDPosicion { get; set; }

    }
}
