/*
 * Declares a single stop operation for implementing classes.
 */
using Xamarin.Forms;

namespace Xamarin.Helpers
{
    interface pluginliberar
    {
        void stop();
    }
}
