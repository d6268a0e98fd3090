/*
 * Declares a pair of hooks, OnLoad and OnUnLoad, for implementing views.
 */
namespace PrineTor.MusicUniv.Native
{
    interface NewContentView
    {
        void OnLoad();
        void OnUnLoad();
    }
}
