/*
 * Enumerates the music menu's selectable items; values start at zero.
 */
namespace PrineTor.MusicUniv.Models
{
    public enum MenuItemType
    {
        MiMusica,
        Listas,
        Configuracion,
        Tienda,
        Descargas,
        Reproduciendo,
        About
    }
}
