using System.Linq;
using System.Threading.Tasks;
using PrineTor.PageXaml;
using PrineTor.Resx;
using Xunit;

namespace PrineTor.Tests
{
    /// <summary>The store: what it offers, and that nothing in it grants days or licences here (coupons and licences refused).</summary>
    public class TiendaTests
    {
        static readonly string[] Tienda = { "tap Aceptar", "row listado 0", "Aceptar", "tap Cancelar", "flyout", "row listado 12", "row listado 4", "wait 1" };

        [Fact]
        public async Task Store_opens_items_refuses_coupons_shows_no_licence_signs_out_and_in_again_and_cleans()
        {
            using var d = new Device();
            await using var s = await d.Servers();
            string printed = d.Run(Tienda.Concat(new[] { "show", "row listaitemstienda 0", "type codCupon REGALO", "tap " + AppResources.enviar, "Aceptar",
                "tap " + AppResources.IniciarSesion, "wait 2", "show", "tap " + AppResources.CerrarSesion, "show",
                "tap " + AppResources.IniciarSesion, "wait 2", "show" }).ToArray());
            string limpio = d.Run(Tienda.Skip(1).Concat(new[] { "tap " + AppResources.IniciarSesion, "wait 2", "tap " + AppResources.CleanAll, "Aceptar", "show" }).ToArray());

            Assert.Contains("open: https://tienda.example/premium", printed);
            Assert.Contains("alert: " + AppResources.noExisteCodigo, printed);
            string[] paginas = printed.Split("== " + AppResources.Tienda + " (Tienda) ==");
            Assert.Contains("cajalicepg Label: " + AppResources.nohaylicencia, paginas[2]);
            Assert.Contains("btiniciar Button", paginas[3]);//signed out
            Assert.DoesNotContain("btcerrar", paginas[3]);
            Assert.Contains("btcerrar StackLayout", paginas[4]);//signed in again
            Assert.Contains("alert: " + AppResources.recordatorioborradolicencias, limpio);
            Assert.Contains("btiniciar Button", limpio.Substring(limpio.LastIndexOf("(Tienda)")));
        }

        [Fact]
        public void A_coupon_with_no_server_says_so()
        {
            using var d = new Device();
            d.Start(() => new Tienda(false));

            d.Do("type codCupon REGALO");
            string printed = d.Do("tap " + AppResources.enviar);

            Assert.Contains("alert: " + AppResources.servidorcuponerror + "  [", printed);
        }
    }
}
