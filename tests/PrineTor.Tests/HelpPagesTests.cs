using PrineTor.PageXaml;
using PrineTor.Resx;
using Xunit;

namespace PrineTor.Tests
{
    public class HelpPagesTests
    {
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
        public void Sobre_shows_the_version_mails_support_and_its_Privacidad_link_opens_the_policy()
        {
            using (var device = new Device())
            {
                device.Start(() => new Sobre());
                Assert.Contains("mensaje Label: TV Online Univ, versión 1.0.0.0", device.Do("show"));
                Assert.Contains("mail: to=soporte@tvapp.example subject=TV Online", device.Do("tap Enviar"));
                device.Do("Aceptar");
                device.Do("tap Privacidad");
                Assert.Contains("(Privacidad)", device.Do("show"));
                Assert.Contains("open: https://policies.google.com/privacy", device.Do("tap Admob"));
            }
        }

        [Fact]
        public void Contacto_refuses_an_empty_message_then_mails_the_chosen_subject_and_closes()
        {
            using (var device = new Device())
            {
                device.Start(() => new Ayuda());
                Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new Contacto());
                var refused = device.Do("tap Enviar");
                Assert.Contains(AppResources.ExplicarProblema, refused);
                Assert.DoesNotContain("mail:", refused);
                device.Do("Aceptar");
                device.Do("pick asunto 2");
                device.Do("type cuerpo La 2 no se ve");
                Assert.Contains("mail: to=support@tvapp.example subject=Problema con la EPG body=La 2 no se ve", device.Do("tap Enviar"));
                device.Do("Aceptar");
                Assert.Contains("(Ayuda)", device.Do("show"));
            }
        }
    }
}
