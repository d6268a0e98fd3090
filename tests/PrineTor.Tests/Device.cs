using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using PrineTor.Helpers;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PrineTor.Tests
{
    /// <summary>One device for a test: a fresh data folder, the start's platform services, and the host driving the app.</summary>
    public sealed class Device : IDisposable
    {
        public string Home { get; } = Path.Combine(Path.GetTempPath(), "prinetor-" + Guid.NewGuid().ToString("N"));

        public const string M3u = "#EXTM3U\n#EXTINF:-1 tvg-logo=\"http://logos/uno.png\" group-title=\"Noticias\",Canal Uno\nhttp://tv/uno.m3u8\n#EXTINF:-1,Canal Dos\nhttp://tv/dos.m3u8\n";
        public const string W3u = "{\"name\":\"Radios\",\"groups\":[{\"name\":\"Musica\",\"stations\":[{\"name\":\"Radio A\",\"url\":\"http://radio/a\",\"image\":\"\"}]}]}";

        public Device()
        {
            Environment.SetEnvironmentVariable("PRINETOR_HOME", Home);
            TextHost.Out = TextWriter.Null;
            // what a new process would not remember: the channels loaded, the OneDrive session and Microsoft account, the open databases, the first-start country question and the TV section, the timers and recordings running,
            // the device chosen, the LAN listeners and transfers
            Forget(typeof(TV_Universal.Data.SampleDataSource), "canales");
            Forget(typeof(Xamarin.DataModel.NubeOneDrive), "nubestatic");
            Forget(typeof(PrineTor.ImageUniv.Services.BBDDImage), "item");
            Forget(typeof(PrineTor.MusicUniv.Services.BBDD), "item");
            Forget(typeof(PrineTor.MusicUniv.Services.CoreMusic), "item");
            Forget(typeof(PrineTor.PageXaml.HubPage), "ConfigurarPais");
            Forget(typeof(App), "main");
            Forget(typeof(App), "PCA");
            Cancel(typeof(TVOnlinePlatform.DataModel.DatosBBDD), "timersGrabacion");
            Cancel(typeof(TV_Universal.grabar.GestorGrabaciones), "enCurso");
            Forget(typeof(TV_Universal.RedP2P), "servidor");
            Forget(typeof(TV_Universal.RedP2P), "escuchaUDP", o => ((UdpClient)o).Close());
            Forget(typeof(TV_Universal.RedP2P), "escuchaTCP", o => ((TcpListener)o).Stop());
            Forget(typeof(TV_Universal.RedP2P), "web", o => ((TV_Universal.ServerWeb)o).parar.Cancel());
            TV_Universal.RedP2P.transferencias.Clear();
            PrineTor.Droid.MainActivity.OnCreate();
        }

        static void Cancel(Type type, string name)
        {
            var running = (ConcurrentDictionary<string, CancellationTokenSource>)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            foreach (var cancel in running.Values) cancel.Cancel();
            running.Clear();
        }

        static void Forget(Type type, string name, Action<object> stop = null)
        {
            var field = type.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
            object value = field.GetValue(null);
            if (value != null && stop != null) stop(value);
            field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
        }

        /// <summary>Starts an application whose main page is a NavigationPage on the page that ROOT makes.</summary>
        public void Start(Func<Page> root)
        {
            TextHost.LoadApplication(new Application { MainPage = new NavigationPage(root()) });
        }

        /// <summary>Starts the app as the start does (its Loading page) and accepts the consent when ACCEPT, landing on Home.</summary>
        public void StartApp(bool accept = true)
        {
            TextHost.LoadApplication(new App());
            if (accept) Do("tap Aceptar");
        }

        /// <summary>The Servers stand-in on a free 127.0.0.1 port with a copy of its data files in this device's folder, and this device's settings pointed at it.</summary>
        public async Task<WebApplication> Servers()
        {
            int port = FreePort();
            Settings.ServidorApp = "https://127.0.0.1:" + port + "/";
            Settings.UrlGraph = "https://127.0.0.1:" + port + "/v1.0";
            Settings.UrlLogin = "https://127.0.0.1:" + port + "/common";
            string data = Path.Combine(Home, "servers");
            foreach (var file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "data"), "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(data, Path.GetRelativePath(Path.Combine(AppContext.BaseDirectory, "data"), file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            return await global::Servers.Servidor.Start(port, data);
        }

        /// <summary>The back end's guide (the Servers' epg.xml): each (channel, programme) on air all day, so what is on now never depends on the hour.</summary>
        public void Guide(params (string channel, string programme)[] guide)
        {
            File.WriteAllText(Path.Combine(Home, "servers", "epg.xml"), "<epg>" + string.Concat(guide.Select(p => "<programa><canal>" + p.channel + "</canal><nombre>" + p.programme
                + "</nombre><inicio>00:00</inicio><fin>24:00</fin><imagen>rtp1.png</imagen><descripcion>Todo el dia.</descripcion></programa>")) + "</epg>");
        }

        public static int FreePort()
        {
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            return port;
        }

        /// <summary>A small HTTP server on a free 127.0.0.1 port, its base address in URL: a path gets the page that PAGE gives for it, or 404 when none;
        /// with STREAM, a path with no page gets that text again and again, as a live channel, until the client goes.</summary>
        public static HttpListener Serve(out string url, Func<string, string> page, string stream = null)
        {
            url = "http://127.0.0.1:" + FreePort() + "/";
            var http = new HttpListener();
            http.Prefixes.Add(url);
            http.Start();
            _ = Task.Run(async () =>
            {
                while (http.IsListening)
                {
                    var ctx = await http.GetContextAsync();
                    _ = Task.Run(async () =>
                    {
                        try
                        {
                            string body = page(ctx.Request.Url.AbsolutePath);
                            if (body != null) await ctx.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes(body));
                            else if (stream == null) ctx.Response.StatusCode = 404;
                            while (body == null && stream != null)
                            {
                                await ctx.Response.OutputStream.WriteAsync(Encoding.ASCII.GetBytes(stream));
                                await Task.Delay(50);
                            }
                            ctx.Response.Close();
                        }
                        catch (Exception) { }
                    });
                }
            });
            return http;
        }

        /// <summary>An XMLTV time: T at the offset of HOURS from UTC.</summary>
        public static string Xmltv(DateTimeOffset t, double hours = 0)
        {
            return t.ToOffset(TimeSpan.FromHours(hours)).ToString("yyyyMMddHHmmss zzz").Replace(":", "");
        }

        public string Do(string command) { return TextHost.Execute(command); }

        /// <summary>Runs the start as a user does, in a process of its own on this device's data folder (and settings),
        /// typing COMMANDS, and returns all it printed.</summary>
        public string Run(params string[] commands)
        {
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "PrineTor.Droid.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false
            };
            start.Environment["PRINETOR_HOME"] = Home;
            using (var app = Process.Start(start))
            {
                app.StandardInput.Write(string.Join("\n", commands) + "\n");
                app.StandardInput.Close();
                string printed = app.StandardOutput.ReadToEnd();
                app.WaitForExit();
                return printed;
            }
        }

        public void Dispose()
        {
            TextHost.LoadApplication(new Application());//ends this app: its open dialogs dismissed while its data folder is still there
            try { Directory.Delete(Home, true); } catch (IOException) { }
        }
    }
}
