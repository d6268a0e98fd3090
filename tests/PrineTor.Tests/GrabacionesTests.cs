using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using TV_Universal.Data;
using TVOnlinePlatform.DataModel;
using Xamarin.DataModel;
using Xamarin.Essentials;
using Xunit;

namespace PrineTor.Tests
{
    // Calls the app's internal data layer: needs [assembly: InternalsVisibleTo("PrineTor.Tests")] in PrineTor.
    public class GrabacionesTests
    {
        [Fact]
        public async Task A_saved_timer_records_the_channel_at_its_start_and_then_goes_away()
        {
            using var d = new Device();
            byte[] paquete = Encoding.ASCII.GetBytes("PRINETOR-TS-PACKET;");
            int puerto = PuertoLibre();
            using var canal = new HttpListener();
            canal.Prefixes.Add("http://127.0.0.1:" + puerto + "/");
            canal.Start();
            _ = Task.Run(async () =>
            {
                var ctx = await canal.GetContextAsync();
                try { while (true) { await ctx.Response.OutputStream.WriteAsync(paquete); await Task.Delay(50); } }
                catch (Exception) { } // a live channel never ends: the recording stops at its duration
            });

            await DatosBBDD.addTimer(new TimerGrabacionFutura
            {
                Id = "t1", Titulo = "Noticias", Url = "http://127.0.0.1:" + puerto + "/canal.ts",
                Start = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 2, Duracion = 2
            });
            DatosBBDD.iniciacionGrabacion();
            Assert.Single(await DatosBBDD.getTimers());

            for (int i = 0; i < 100 && (await DatosBBDD.getTimers()).Count > 0; i++) await Task.Delay(100);

            Assert.Empty(await DatosBBDD.getTimers());
            var grabacion = Assert.Single(await DatosBBDD.ListarGrabacionGrupos(true));
            Assert.Equal("Noticias", grabacion.Alias);
            Assert.False(grabacion.isLive);
            string grabado = File.ReadAllText(Path.Combine(FileSystem.AppDataDirectory, "grabaciones", grabacion.NameFile));
            Assert.StartsWith("PRINETOR-TS-PACKET;PRINETOR-TS-PACKET;", grabado);
        }

        [Fact]
        public async Task The_channel_list_holds_the_visible_channels_and_finds_them_by_name()
        {
            using var d = new Device();
            var db = DatosBBDD.getDb();
            await db.CreateTableAsync<CanList>();
            await db.InsertAsync(new CanList { Nombre = "Canal Visible", Url = "http://127.0.0.1/a", Categoria = "Noticias", EPG = "null", Visibilidad = true });
            await db.InsertAsync(new CanList { Nombre = "Canal Oculto", Url = "http://127.0.0.1/b", Categoria = "Noticias", EPG = "null", Visibilidad = false });

            await SampleDataSource.Actualizar2();

            Assert.Equal(new[] { "Canal Visible" }, SampleDataSource.GetItemsList().Select(c => c.Title));
            Assert.Equal("Canal Visible", Assert.Single(SampleDataSource.getBuscar("visible")).Title);
            Assert.Empty(SampleDataSource.getBuscar("oculto"));
        }

        static int PuertoLibre()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int puerto = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return puerto;
        }
    }
}
