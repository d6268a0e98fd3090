using System;
using Xamarin.Forms;

namespace PrineTor.Droid
{
    /// <summary>The start: the Android head's launch, then the text host on standard input.</summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            MainActivity.OnCreate();
            TextHost.LoadApplication(new App());
            TextHost.Run(Console.In);
        }
    }
}
