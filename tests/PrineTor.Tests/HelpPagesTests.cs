using PrineTor.PageXaml;
using Xunit;

namespace PrineTor.Tests
{
    public class HelpPagesTests
    {
        [Fact]
        public void Ayuda_shows_its_help_texts_in_spanish()
        {
            using (var device = new Device())
            {
                device.Start(() => new Ayuda());
                var shown = device.Do("show");
                Assert.Contains("== Tutorial (Ayuda) ==", shown);
                Assert.Contains("Label: Pulse Añadir para cargar una lista de canales por URL o desde un archivo M3U.", shown);
                Assert.Contains("Label: Si un canal no funciona, actualice la lista o use Reportar error para avisarnos.", shown);
            }
        }

        [Fact]
        public void FAQS_lists_each_question_bound_with_its_answer()
        {
            using (var device = new Device())
            {
                device.Start(() => new FAQS());
                var shown = device.Do("show");
                Assert.Contains("== Preguntas frecuentes (FAQS) ==", shown);
                Assert.Contains("lista ListView (28 rows)", shown);
                Assert.Contains("[0] ¿Qué es TV Online Univ? | Es un reproductor de listas IPTV", shown);
                Assert.Contains("[27] ¿Cómo contacto con el desarrollador?", shown);
            }
        }

        [Fact]
        public void Back_returns_from_FAQS_to_Ayuda_and_then_has_nowhere_to_go()
        {
            using (var device = new Device())
            {
                device.Start(() => new Ayuda());
                Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new FAQS());
                Assert.Contains("(FAQS)", device.Do("show"));
                Assert.Equal("", device.Do("back"));
                Assert.Contains("(Ayuda)", device.Do("show"));
                Assert.Contains("nothing to go back to", device.Do("back"));
                Assert.Contains("not found: Enviar", device.Do("tap Enviar"));
            }
        }
    }
}
