/*
 * Plain data holder with two string properties, NombreDispositivo and direccion.
 */
namespace TV_Universal
{
    public class mensajeAnuncio
    {
        public string NombreDispositivo { get; set; }
        public string direccion { get; set; }
    }
}
