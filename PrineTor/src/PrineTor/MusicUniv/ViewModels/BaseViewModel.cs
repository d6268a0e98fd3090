using TVOnlinePlatform.ViewModel;

namespace PrineTor.MusicUniv.ViewModels
{
    /// <summary>
    /// Base de los view models de musica y fotos: la de la app (aviso de cambios y estado de carga, IsBusy).
    /// </summary>
    public class BaseViewModel : viewModelBase
    {
    }
}
