using System.IO;
using System.Linq;
using PrineTor.ImageUniv.Views;
using PrineTor.MusicUniv.Models;
using PrineTor.PageXaml;
using Xamarin.Forms;
using Xunit;

namespace PrineTor.Tests
{
    public class ViewModelsTests
    {
        [Fact]
        public void Photo_folder_chosen_in_CarpetasLocal_is_stored_in_the_photo_database()
        {
            using (var d = new Device())
            {
                var fotos = Path.Combine(d.Home, "Fotos");
                Directory.CreateDirectory(Path.Combine(fotos, "Viaje"));
                d.Start(() => new ContentPage());
                Application.Current.MainPage.Navigation.PushAsync(new CarpetasLocal());
                var rows = d.Do("show").Split('\n').Where(l => l.TrimStart().StartsWith("[")).ToList();
                d.Do("row ll " + rows.FindIndex(l => l.TrimEnd().EndsWith("] Fotos")));
                Assert.Contains("[1] Viaje", d.Do("show"));
                d.Do("tap Seleccionar");

                var carpetas = DependencyService.Get<ISQLite>().GetConnection("images.bbdd").Table<Carpetas>().ToListAsync().Result;
                Assert.Equal(new[] { fotos }, carpetas.Select(c => c.Ruta).ToArray());
            }
        }
    }
}
