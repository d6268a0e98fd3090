/*
 * Plain data holder carrying a peticion string, an integer tipo, an untyped payload, a CanList and
 * a Cancion.
 */
namespace TV_Universal
{
    public class mensajeP2P
    {
        public string peticion { get; set; }
        public int tipo { get; set; }
        public object otherContent { get; set; }
        public Xamarin.DataModel.CanList canal { get; set; }
        public PrineTor.MusicUniv.Models.Cancion cancion { get; set; }
    }
}
