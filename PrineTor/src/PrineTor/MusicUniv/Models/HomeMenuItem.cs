/*
 * Menu entry pairing a MenuItemType identifier with its display Title.
 */
namespace PrineTor.MusicUniv.Models
{
    public class HomeMenuItem
    {
        public MenuItemType Id { get; set; }

        public string Title { get; set; }
    }
}
