using System;
using System.IO;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PrineTor.Tests
{
    /// <summary>One device for a test: a fresh data folder, the start's platform services, and the host driving the app.</summary>
    public sealed class Device : IDisposable
    {
        public string Home { get; } = Path.Combine(Path.GetTempPath(), "prinetor-" + Guid.NewGuid().ToString("N"));

        public Device()
        {
            Environment.SetEnvironmentVariable("PRINETOR_HOME", Home);
            TextHost.Out = TextWriter.Null;
            PrineTor.Droid.MainActivity.OnCreate();
        }

        /// <summary>Starts an application whose main page is a NavigationPage on the page that ROOT makes.</summary>
        public void Start(Func<Page> root)
        {
            TextHost.LoadApplication(new Application { MainPage = new NavigationPage(root()) });
        }

        public string Do(string command) { return TextHost.Execute(command); }

        public void Dispose()
        {
            try { Directory.Delete(Home, true); } catch (IOException) { }
        }
    }
}
