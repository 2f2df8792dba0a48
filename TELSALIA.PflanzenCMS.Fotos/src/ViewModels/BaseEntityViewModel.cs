/*
 * Adds a settable Entity of type E to a view model. The one-parameter form uses T as both the
 * view-model type argument and the entity type, so DetailViewModel<Article> ends up on
 * BaseViewModel<Article>.
 */
using TELSALIA.Core.Forms.ViewModels;

namespace TELSALIA.PflanzenCMS.Fotos.ViewModels
{
  public abstract class BaseEntityViewModel<T, E> : BaseViewModel<T> where T : class where E : class
  {
    private E entity = null;
    public E Entity
    {
      get { return entity; }
      set { SetProperty(ref entity, value); }
    }
  }
  public abstract class BaseEntityViewModel<T> : BaseEntityViewModel<T, T> where T : class
  {
  }
}
