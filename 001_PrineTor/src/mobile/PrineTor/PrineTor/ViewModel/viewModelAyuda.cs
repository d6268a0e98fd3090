using TVOnlinePlatform.ViewModel;
using Xamarin.Forms;
using Xamarin.ViewModel;


namespace PrineTor.ViewModel
{
    public class viewModelAyuda : viewModelBase
    {
        public viewModelAyuda()
        {
        }

    }
}
