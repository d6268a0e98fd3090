using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.Identity.Client.Extensibility;
using PrineTor.Droid.Services;
using PrineTor.Helpers;
using PrineTor.PageXaml;
using PrineTor.Resx;
using PrineTor.ViewModel;
using Servers;
using TVOnlinePlatform.DataModel;
using Xamarin.DataModel;
using Xamarin.Forms;
using Xunit;

namespace PrineTor.Tests
{
    /// <summary>OneDrive through the stand-ins (stubs/Servers: Microsoft sign-in for MSAL, Graph v1.0 routes).</summary>
    public class NubeTests
    {
        // The servers on a free port with a drive of their own, and this device's Microsoft account pointed at them.
        static async Task<WebApplication> Nube(Device d)
        {
            var libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            int puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            Settings.UrlGraph = "https://127.0.0.1:" + puerto + "/v1.0";
            Settings.UrlLogin = "https://127.0.0.1:" + puerto + "/common";
            DependencyService.Register<ICustomWebUi, MicrosoftAccount>();
            App.PCA = MicrosoftAccount.Build();
            return await Servidor.Start(puerto, Path.Combine(d.Home, "servidor"));
        }

        [Fact]
        public async Task Backup_sent_to_OneDrive_brings_back_a_deleted_channel()
        {
            using var d = new Device();
            await using var servidor = await Nube(d);
            await DatosBBDD.GuardarCanal("Canal nube", "http://127.0.0.1:9/nube.m3u8", "Private", "Unknown", "null", "tv", "Private");

            Assert.True(await NubeOneDrive.Instance.sendLastState());
            await DatosBBDD.DeleteCanPrivada((await DatosBBDD.getCanListas()).Single(c => c.Nombre == "Canal nube"));
            Assert.True(await NubeOneDrive.Instance.getLastState());

            Assert.Single(await DatosBBDD.getCanListas(), c => c.Nombre == "Canal nube");
        }

        [Fact]
        public async Task Share_link_made_in_Sincronizacion_is_read_back_in_Add()
        {
            using var d = new Device();
            await using var servidor = await Nube(d);
            Settings.ShareByOneDrive = true;
            await DatosBBDD.GuardarCanal("Canal compartido", "http://127.0.0.1:9/c.m3u8", "Private", "Unknown", "null", "tv", "Private");
            Assert.True(await NubeOneDrive.Instance.sendLastStateShare());
            var printed = new StringWriter();
            TextHost.Out = printed;

            new SincronizacionViewModel().BTNubeSharePublic.Execute(null);
            for (int i = 0; i < 50 && !printed.ToString().Contains("share: "); i++) await Task.Delay(100);
            string enlace = printed.ToString().Split('\n').First(l => l.StartsWith("share: ")).Substring("share: ".Length).Trim();
            d.Start(() => new Add());
            d.Do("pick asunto 4");
            d.Do("type Nombre Compartida");
            d.Do("type URI " + enlace);
            d.Do("tap " + AppResources.save);
            d.Do("wait 3");

            var lista = (await DatosBBDD.getListas()).Single(l => l.Nombre == "Compartida");
            Assert.Single(await DatosBBDD.getCanListas(), c => c.Nombre == "Canal compartido" && c.IDLista == lista.ID);
        }
    }
}
