/*
 * Declares a contract for reading and setting the current locale.
 */
using System;

namespace PrineTor
{
    public interface ILocale
    {
        string GetCurrent();
        void SetLocale();
        String obtenerIdioma();

        string obtenerPais();
    }
}
