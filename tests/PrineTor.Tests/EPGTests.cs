using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using TVOnlinePlatform.DataModel;
using Xamarin.DataModel;
using Xunit;

namespace PrineTor.Tests
{
    public class EPGTests
    {
        [Fact]
        public async Task An_external_XMLTV_guide_is_imported_and_answers_what_is_on_now_by_id_and_by_display_name()
        {
            using var d = new Device();
            var ahora = DateTimeOffset.UtcNow;
            string xml = "<?xml version=\"1.0\"?><!DOCTYPE tv SYSTEM \"xmltv.dtd\"><tv>"
                + "<channel id=\"uno.es\"><display-name>Canal Uno</display-name></channel>"
                + "<channel id=\"dos.es\"><display-name>Canal Dos</display-name></channel>"
                + $"<programme start=\"{Device.Xmltv(ahora.AddMinutes(-30), 2)}\" stop=\"{Device.Xmltv(ahora.AddMinutes(30), 2)}\" channel=\"uno.es\"><title>Noticias</title><desc>Hoy</desc></programme>"
                + $"<programme start=\"{Device.Xmltv(ahora.AddMinutes(-30), 2)}\" stop=\"{Device.Xmltv(ahora.AddMinutes(30), 2)}\" channel=\"dos.es\"><title>Cine</title></programme>"
                + $"<programme start=\"{Device.Xmltv(ahora.AddMinutes(30), 2)}\" stop=\"{Device.Xmltv(ahora.AddMinutes(90), 2)}\" channel=\"uno.es\"><title>Deportes</title></programme>"
                + "</tv>";
            using var http = Device.Serve(out string url, ruta => xml);

            Assert.True(await DatosBBDD.AddEPGExterno("Mi guia", url + "guia.xml"));

            Assert.Equal("Mi guia", Assert.Single(await DatosBBDD.ReadEPGExterno()).Name);
            Assert.Equal("Noticias", (await DatosBBDD.ProgramaEPGReproductor("uno.es")).NombrePrograma);
            Assert.Equal("Cine", (await DatosBBDD.ProgramaEPGReproductor("Canal Dos")).NombrePrograma);
        }

        [Fact]
        public async Task An_icon_pack_zip_stores_its_images_under_the_pack_name()
        {
            using var d = new Device();
            var ms = new MemoryStream();
            using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
            {
                foreach (var name in new[] { "la1.png", "la2.jpg", "leeme.txt" })
                    using (var w = new StreamWriter(zip.CreateEntry(name).Open())) w.Write("img");
            }
            ms.Position = 0;

            await DatosBBDD.SaveNewPackageFotos(new ZipArchive(ms), "espana");

            Assert.Equal("espana", Assert.Single(await DatosBBDD.ReadPacksFotos()).IDPaquete);
            var fotos = await DatosBBDD.ReadFotosFromPack("espana");
            Assert.Equal(new[] { "la1.png", "la2.jpg" }, fotos.Select(f => f.NameFile).OrderBy(n => n));
            Assert.All(fotos, f => Assert.True(File.Exists(Xamarin.Forms.DependencyService.Get<IFile>().rutaIconPrivado(f.NameFile))));
        }

        [Fact]
        public async Task The_detail_of_an_external_programme_is_the_one_of_the_channel_asked()
        {
            using var d = new Device();
            long inicio = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            await DatosBBDD.saveEPGExterno(new List<EPGExternoXMLTV>
            {
                new EPGExternoXMLTV { NombreCanal = "uno.es", NombrePrograma = "Noticias", Descripcion = "De uno", HoraInicio = inicio, HoraFin = inicio + 3600 },
                new EPGExternoXMLTV { NombreCanal = "dos.es", NombrePrograma = "Cine", Descripcion = "De dos", HoraInicio = inicio, HoraFin = inicio + 3600 },
            });

            EPGDetalle detalle = await DatosBBDD.LeerDetalleEPG("dos.es", inicio.ToString());

            Assert.Equal("Cine", detalle.NombrePrograma);
            Assert.Equal("De dos", detalle.Descripcion);
        }
    }
}
