namespace PrineTor.MusicUniv.Models
{
    public enum MenuItemType
    {
       
        SincronizarDeUnidad,
        
    }
    public class HomeMenuItem
    {
        public MenuItemType Id { get; set; }

        public string Title { get; set; }
    }
}
