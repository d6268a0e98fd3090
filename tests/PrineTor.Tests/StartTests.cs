using Xamarin.Forms;
using Xunit;

namespace PrineTor.Tests
{
    public class StartTests
    {
        [Fact]
        public void Start_opens_Loading_whose_consent_leads_to_Home_and_its_three_sections()
        {
            using var d = new Device();
            TextHost.LoadApplication(new App());
            Assert.Contains("(Loading)", d.Do("show"));
            d.Do("tap Aceptar");
            Assert.Contains("(Home)", d.Do("show"));
            d.Do("row listado 0");
            Assert.Contains("(HubPage)", d.Do("show"));
            d.Do("back");
            d.Do("row listado 1");
            Assert.Contains("(ImageHome)", d.Do("show"));
            d.Do("back");
            d.Do("row listado 2");
            Assert.Contains("(HomePlayer)", d.Do("show"));
        }
    }
}
