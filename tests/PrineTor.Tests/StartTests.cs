using PrineTor.Helpers;
using PrineTor.Resx;
using Xunit;

namespace PrineTor.Tests
{
    /// <summary>The start as a user runs it, in a process of its own.</summary>
    public class StartTests
    {
        [Fact]
        public void First_start_asks_consent_stores_it_and_the_next_start_goes_straight_to_Home()
        {
            using var d = new Device();
            string printed = d.Run("show", "tap " + AppResources.ShortPriv + AppResources.Document, "show", "back", "tap No personalizar", "show", "back");
            Assert.Contains("(Loading)", printed);
            Assert.Contains("(Privacidad)", printed);
            Assert.True(printed.IndexOf("(Home)") > printed.IndexOf("(Privacidad)"));
            Assert.EndsWith("nothing to go back to", printed.TrimEnd());
            Assert.False(Settings.AdsPersonalizados);
            Assert.True(TV_Universal.Estadisticas.leerPrivacidad());

            Assert.StartsWith("== TV Online Univ (Home) ==", d.Run("show"));
        }

        [Fact]
        public void Home_opens_the_TV_photo_and_music_sections()
        {
            using var d = new Device();
            string printed = d.Run("tap Aceptar", "row listado 0", "Aceptar", "show", "back", "row listado 1", "show", "back", "row listado 2", "show");
            Assert.Contains(AppResources.HubpageDescarga, printed);//no list server here
            Assert.Contains("(HubPage)", printed);
            Assert.Contains("(ImageHome)", printed);
            Assert.Contains("(HomePlayer)", printed);
        }
    }
}
