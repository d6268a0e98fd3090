/*
 * Enumerates video states; STOP is zero and LIBERAR is the last.
 */
using Xamarin.Forms;
using Xamarin.Helpers;

namespace PrineTor.videdoviews
{
    public enum VideoState
    {
        STOP,
        RESTART,
        PAUSE,
        PLAY,
        ENDED,
        NONE,
        LIBERAR

    }
}
