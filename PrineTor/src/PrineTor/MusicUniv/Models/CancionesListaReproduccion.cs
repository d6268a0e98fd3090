/*
 * Plain class without SQLite attributes that pairs a list entry with its song: the song's fields
 * plus IDCancion, IDLista and the entry's Posicion.
 */
namespace PrineTor.MusicUniv.Models
{
    public class CancionesListaReproduccion
    {
        public string ID { get; set; }
        public string IDCancion { get; set; }
        public string IDLista { get; set; }
        public string NombreArchivo { get; set; }
        public string Titulo { get; set; }
        public string Artista { get; set; }
        public string Album { get; set; }
        public string Genero { get; set; }
        public double Duration { get; set; }
        public string Origen { get; set; }
        public bool isLocal { get; set; }
        public int Posicion { get; set; }
    }
}
