/*
 * View model with no members beyond those it inherits from viewModelBase.
 */
using TVOnlinePlatform.ViewModel;
using Xamarin.Forms;


namespace PrineTor.ViewModel
{
    public class viewModelAyuda : viewModelBase
    {
        public viewModelAyuda()
        {
        }

    }
}
