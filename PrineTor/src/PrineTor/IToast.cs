namespace PrineTor
{
    /// <summary>
    /// Aviso breve de la plataforma (Toast en Android).
    /// </summary>
    public interface IToast
    {
        void Mostrar(string texto);
    }
}
