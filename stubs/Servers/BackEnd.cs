// Stand-in for the app's own back end (the server that Servidores, Settings.ServerEPG and Settings.WebTV point at): public channel
// lists by country, the EPG of the days asked, programme detail, logos, store items, SearchNeuronal rows, countries and the web TV;
// coupons and every licence route are refused. The formats are the ones DatosBBDD and Utilidades send and parse.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Servers
{
    public static class BackEnd
    {
        public static void Map(WebApplication app, string dataDir)
        {
            string Fichero(string nombre) => Path.Combine(dataDir, nombre);
            ConcurrentDictionary<string, string> webtv = new ConcurrentDictionary<string, string>();

            // Lista publica: los canales (canalpublica) de los paises pedidos en el formulario (paises=ES,PT).
            app.MapPost("/appTV/", async (HttpRequest peticion) =>
            {
                string[] paises = (await peticion.ReadFormAsync())["paises"].ToString().Split(',', StringSplitOptions.RemoveEmptyEntries);
                XElement canales = XElement.Load(Fichero("canales.xml"));
                return Xml(new XElement("publicas", canales.Elements("canalpublica").Where(c => paises.Contains((string)c.Element("pais")))));
            });

            // Fecha de la lista publica (segundos desde 1970): la del fichero de canales.
            app.MapGet("/appTV/fecha", () => new DateTimeOffset(File.GetLastWriteTimeUtc(Fichero("canales.xml"))).ToUnixTimeSeconds().ToString());

            app.MapGet("/paises/", () => Xml(new XElement("paises", XElement.Load(Fichero("paises.xml")).Elements("pais"))));

            app.MapGet("/logos/{nombre}", (string nombre) =>
            {
                string ruta = Path.Combine(Fichero("logos"), Path.GetFileName(nombre));
                return File.Exists(ruta) ? Results.Bytes(File.ReadAllBytes(ruta), "image/png") : Results.NotFound();
            });

            // Guia: un cupon (promo) se rechaza; con canal, el detalle del programa del canal que empieza a esa hora del dia pedido;
            // si no, los programas del fichero fechados en cada dia pedido (fecha = segundos desde 1970 del comienzo del dia).
            app.MapPost("/epg/", async (HttpRequest peticion) =>
            {
                IFormCollection form = await peticion.ReadFormAsync();
                if (form.ContainsKey("promo"))
                {
                    return Xml(new XElement("promo", new XElement("tipo", "error"), new XElement("cantidad", 0)));
                }
                string logos = "https://" + peticion.Host + "/logos/";
                XElement[] guia = XElement.Load(Fichero("epg.xml")).Elements("programa").ToArray();
                if (form.ContainsKey("canal"))
                {
                    long dia = long.Parse(form["fecha"]), hora = long.Parse(form["hora"]);
                    return Xml(new XElement("programas", guia
                        .Where(p => (string)p.Element("canal") == form["canal"] && dia + Segundos(p, "inicio") == hora)
                        .Select(p => Programa(p, dia, logos, true))));
                }
                return Xml(new XElement("programas", form["fecha"].SelectMany(f => guia.Select(p => Programa(p, long.Parse(f), logos, false)))));
            });

            app.MapGet("/tienda/", () => Results.Text(File.ReadAllText(Fichero("tienda.json")), "application/json"));

            // Filas de SearchNeuronal: una direccion de canal por linea del fichero.
            app.MapPost("/engine/", () => Results.Text(JsonSerializer.Serialize(File.ReadAllLines(Fichero("neuronal.txt"))
                .Where(l => l.Length > 0).Select(l => new { Id = l })), "application/json"));

            app.MapPost("/licencias/{**accion}", () => Results.StatusCode(StatusCodes.Status403Forbidden));

            // TV web: guarda el ultimo video enviado a cada id; la pagina de la TV lo lee.
            app.MapPost("/webtv/", async (HttpRequest peticion) =>
            {
                IFormCollection form = await peticion.ReadFormAsync();
                webtv[form["id"]] = form["url"];
                return Results.Ok();
            });
            app.MapGet("/webtv/{id}", (string id) => webtv.TryGetValue(id, out string url) ? Results.Text(url) : Results.NotFound());
        }

        static IResult Xml(XElement raiz)
        {
            return Results.Text(raiz.ToString(), "application/xml", Encoding.UTF8);
        }

        /// <summary>Segundos desde el comienzo del dia de una hora HH:mm del fichero (24:00 es el final del dia).</summary>
        static long Segundos(XElement programa, string campo)
        {
            string[] hora = ((string)programa.Element(campo)).Split(':');
            return long.Parse(hora[0]) * 3600 + long.Parse(hora[1]) * 60;
        }

        static XElement Programa(XElement p, long dia, string logos, bool detalle)
        {
            XElement programa = new XElement("programa",
                new XElement("canal", (string)p.Element("canal")),
                new XElement("nombre", (string)p.Element("nombre")),
                new XElement("hora", dia + Segundos(p, "inicio")),
                new XElement("fin", dia + Segundos(p, "fin")),
                new XElement("imagen", Base64(logos + (string)p.Element("imagen"))));
            if (detalle)
            {
                programa.Add(new XElement("descripcion", Base64((string)p.Element("descripcion"))));
            }
            return programa;
        }

        static string Base64(string texto)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(texto));
        }
    }
}
