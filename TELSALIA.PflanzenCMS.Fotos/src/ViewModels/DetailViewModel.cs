/*
 * Adds nothing to BaseEntityViewModel<T>, so Entity has type T.
 */
using TELSALIA.Core.Forms.ViewModels;

namespace TELSALIA.PflanzenCMS.Fotos.ViewModels
{
  public class DetailViewModel<T> : BaseEntityViewModel<T> 
    where T : class
  {
    public DetailViewModel()
    {

    }

  }
}
