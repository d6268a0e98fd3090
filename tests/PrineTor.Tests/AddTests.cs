using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Identity.Client.Extensibility;
using PrineTor.Droid.Services;
using PrineTor.Helpers;
using PrineTor.PageXaml;
using PrineTor.Resx;
using PrineTor.ViewModel;
using TVOnlinePlatform.DataModel;
using Xamarin.DataModel;
using Xamarin.Forms;
using Xunit;

namespace PrineTor.Tests
{
    /// <summary>The Add page as a user runs it from the TV section's menu, in a start of its own.</summary>
    public class AddTests
    {
        [Fact]
        public async Task Each_option_adds_to_the_grid_and_a_bad_url_or_file_says_so()
        {
            using var d = new Device();
            await using var s = await d.Servers();
            var libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            string web = "http://127.0.0.1:" + ((IPEndPoint)libre.LocalEndpoint).Port + "/";
            libre.Stop();
            using var http = new HttpListener();
            http.Prefixes.Add(web);
            http.Start();
            _ = Task.Run(async () =>
            {
                while (http.IsListening)
                {
                    var ctx = await http.GetContextAsync();
                    string body = ctx.Request.Url.AbsolutePath == "/l.m3u" ? "#EXTM3U\n#EXTINF:-1,Canal Uno\nhttp://tv/uno.m3u8\n"
                        : "<tv><channel id=\"uno.es\"><display-name>Canal Uno</display-name></channel><programme start=\"20200101000000 +0000\" stop=\"20991231000000 +0000\" channel=\"uno.es\"><title>Noticias</title></programme></tv>";
                    await ctx.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes(body));
                    ctx.Response.Close();
                }
            });
            string w3u = Path.Combine(d.Home, "radios.w3u"), copia = Path.Combine(d.Home, "copia.prinetor"), mala = Path.Combine(d.Home, "mala.prinetor"), icono = Path.Combine(d.Home, "icono.png");
            File.WriteAllText(w3u, "{\"name\":\"Radios\",\"groups\":[{\"name\":\"Musica\",\"stations\":[{\"name\":\"Radio A\",\"url\":\"http://radio/a\",\"image\":\"\"}]}]}");
            File.WriteAllText(mala, "nada");
            File.WriteAllText(icono, "img");
            await DatosBBDD.GuardarCanal("Copia", "http://tv/copia", "Cine", "Spain", "null", "tv", "");
            await DatosBBDD.backup();
            File.Move(Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "backup.prinetor"), copia);
            await DatosBBDD.DeleteCanPrivada(Assert.Single(await DatosBBDD.getCanListas()));
            string add = "flyout\nrow listado 0\npick asunto ";

            string printed = d.Run("tap Aceptar", "row listado 0", "Aceptar", "tap Guardar", "Aceptar",
                add + "3", copia, "wait 1", add + "3", mala, "Aceptar", "back", add + "5", icono, "wait 1",
                add + "0", "type Nombre Mio", "type URI http://tv/mio", "pick selectorEPG 0", "tap Guardar", "wait 1",
                add + "1", "type Nombre Red", "type URI " + web + "l.m3u", "tap Guardar", "wait 1",
                add + "1", "type Nombre Mala", "type URI esto-no", "tap Guardar", "Aceptar", "back",
                add + "2", w3u, "wait 1",
                add + "7", "type Nombre Guia", "type URI " + web + "guia.xml", "tap Guardar", "wait 2", "show");

            Assert.Contains(AppResources.DialogoFormatoIncorrecto2, printed);
            Assert.Contains(AppResources.errorFile, printed);
            string grid = printed.Substring(printed.LastIndexOf("== "));
            Assert.StartsWith("== TV Online Univ (HubPage) ==", grid);//the EPG's save pops the Add page only
            foreach (string canal in new[] { "| Copia |", "| Mio |", "| Canal Uno |", "| Radio A |" }) Assert.Contains(canal, grid);
            Assert.Equal("null", (await DatosBBDD.getCanListas()).Single(c => c.Nombre == "Mio").EPG);
            Assert.Equal("Noticias", (await DatosBBDD.ProgramaEPGReproductor("uno.es")).NombrePrograma);
            Assert.True(File.Exists(DependencyService.Get<IFile>().rutaIconPrivado("icono.png")));
        }

        [Fact]
        public async Task A_shared_link_with_a_password_asks_for_it_then_adds_the_list()
        {
            using var d = new Device();
            await using var s = await d.Servers();
            DependencyService.Register<ICustomWebUi, MicrosoftAccount>();
            App.PCA = MicrosoftAccount.Build();
            Settings.ShareByOneDrive = true;
            await DatosBBDD.GuardarCanal("Canal compartido", "http://127.0.0.1:9/c.m3u8", "Private", "Unknown", "null", "tv", "Private");
            Assert.True(await NubeOneDrive.Instance.sendLastStateShare());
            var printed = new StringWriter();
            TextHost.Out = printed;
            new SincronizacionViewModel { Pass = "clave" }.BTGetSharePass.Execute(null);
            for (int i = 0; i < 50 && !printed.ToString().Contains("share: "); i++) await Task.Delay(100);
            string enlace = printed.ToString().Split('\n').First(l => l.StartsWith("share: ")).Substring("share: ".Length).Trim();

            d.Start(() => new Add());
            foreach (string c in new[] { "pick asunto 4", "type Nombre Privada", "type URI " + enlace, "tap " + AppResources.save, "wait 1", "Aceptar" }) d.Do(c);
            Assert.Contains(AppResources.urlrequierepass, printed.ToString());
            Assert.Empty(await DatosBBDD.getListas());
            foreach (string c in new[] { "type pass clave", "tap " + AppResources.save, "wait 3" }) d.Do(c);
            var lista = Assert.Single(await DatosBBDD.getListas());
            Assert.Single(await DatosBBDD.getCanListas(), c => c.Nombre == "Canal compartido" && c.IDLista == lista.ID);
        }
    }
}
