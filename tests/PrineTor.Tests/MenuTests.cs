using System.Threading.Tasks;
using TVOnlinePlatform.DataModel;
using Xunit;

namespace PrineTor.Tests
{
    public class MenuTests
    {
        [Fact]
        public async Task Each_side_menu_entry_opens_its_page_and_Actualizar_reloads_the_grid()
        {
            using var d = new Device();
            await using var s = await d.Servers();
            d.StartApp();
            d.Do("row listado 0");
            d.Do("Aceptar");
            d.Do("back");
            await DatosBBDD.GuardarCanal("Canal Nuevo", "https://tv.example/nuevo.m3u8", "Nuevos", "ES", null, "tv", null);
            Assert.DoesNotContain("Canal Nuevo", d.Do("show"));
            d.Do("flyout");
            d.Do("row listado 5");
            Assert.Contains("| Canal Nuevo |", d.Do("show"));
            string[] pages = { "Add", "Favoritos", "GestorPrivadas", "EPGPage", "VoDList", null, "Buscador", "Ayuda", "FAQS", "Contacto",
                               "GestorListas", "GestionInternacionales", "Configuracion", "ListadoGrabaciones", "Sobre" };
            for (int i = 0; i < pages.Length; i++)
            {
                if (pages[i] == null) continue;
                d.Do("flyout");
                d.Do("row listado " + i);
                Assert.Contains("(" + pages[i] + ") ==", d.Do("show"));
                d.Do("back");
            }
        }
    }
}
