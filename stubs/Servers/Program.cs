// Stand-in for the servers the app talks to that can't be had here (the app's back end, OneDrive and Microsoft sign-in):
// one HTTPS program on 127.0.0.1, run as `dotnet run --project stubs/Servers -- --port P --data DIR`, or started in-process by tests.
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Servers
{
    public static class Program
    {
        public static async Task Main(string[] args)
        {
            int port = 5443;
            string datos = Path.Combine(AppContext.BaseDirectory, "data");
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--data") datos = args[i + 1];
            }
            WebApplication app = await Servidor.Start(port, Path.GetFullPath(datos));
            Console.WriteLine("https://127.0.0.1:" + port + "/");
            await app.WaitForShutdownAsync();
        }
    }

    public static class Servidor
    {
        const string Sujeto = "CN=PrineTor Servers stand-in";
        static readonly Lazy<X509Certificate2> certificado = new Lazy<X509Certificate2>(CrearCertificado);

        /// <summary>Serves every stand-in route over HTTPS on 127.0.0.1:PORT, reading its files from DATADIR.</summary>
        public static async Task<WebApplication> Start(int port, string dataDir)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port, l => l.UseHttps(certificado.Value)));
            WebApplication app = builder.Build();
            BackEnd.Map(app, dataDir);
            OneDrive.Map(app, dataDir);
            Login.Map(app, dataDir);
            await app.StartAsync();
            return app;
        }

        /// <summary>A self-signed certificate for 127.0.0.1 and localhost, kept in the current user's My store so that every
        /// run uses the same one, and trusted through the current user's Root store (older ones with the same subject are taken out first).</summary>
        static X509Certificate2 CrearCertificado()
        {
            using X509Store mios = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            mios.Open(OpenFlags.ReadWrite);
            foreach (X509Certificate2 guardado in mios.Certificates.Find(X509FindType.FindBySubjectDistinguishedName, Sujeto, false))
            {
                if (guardado.HasPrivateKey && guardado.NotAfter > DateTime.Now.AddDays(1)) return guardado;
            }
            using RSA rsa = RSA.Create(2048);
            CertificateRequest peticion = new CertificateRequest(Sujeto, rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            SubjectAlternativeNameBuilder nombres = new SubjectAlternativeNameBuilder();
            nombres.AddIpAddress(IPAddress.Loopback);
            nombres.AddDnsName("localhost");
            peticion.CertificateExtensions.Add(nombres.Build());
            X509Certificate2 nuevo = peticion.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
            X509Certificate2 cert = X509CertificateLoader.LoadPkcs12(nuevo.Export(X509ContentType.Pfx), null, X509KeyStorageFlags.PersistKeySet | X509KeyStorageFlags.Exportable);
            mios.RemoveRange(mios.Certificates.Find(X509FindType.FindBySubjectDistinguishedName, Sujeto, false));
            mios.Add(cert);
            using (X509Store raices = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
            {
                raices.Open(OpenFlags.ReadWrite);
                raices.RemoveRange(raices.Certificates.Find(X509FindType.FindBySubjectDistinguishedName, Sujeto, false));
                raices.Add(X509CertificateLoader.LoadCertificate(cert.RawData));
            }
            return cert;
        }
    }
}
