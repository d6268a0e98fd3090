using Xamarin.Forms;

namespace PrineTor.Droid.Services
{
    /// <summary>Android's Toast: the text host prints it.</summary>
    public class ToastService : IToast
    {
        public void Mostrar(string texto)
        {
            TextHost.Print("toast: " + texto);
        }
    }
}
