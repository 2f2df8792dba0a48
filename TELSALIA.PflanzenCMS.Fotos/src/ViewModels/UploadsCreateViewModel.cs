using System.Windows.Input;
using TELSALIA.PflanzenCMS.Fotos.Models;

namespace TELSALIA.PflanzenCMS.Fotos.ViewModels
{
  /// <summary>
  /// A photo not queued yet, shown and turned like a queued one before it is saved.
  /// </summary>
  public class UploadsCreateViewModel : UploadsDetailViewModel
  {
    public UploadsCreateViewModel(Upload upload)
    {
      Entity = upload;
    }

    public ICommand SaveCommand { get; set; }
  }
}
