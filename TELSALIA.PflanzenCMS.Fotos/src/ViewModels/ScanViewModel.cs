using System.Windows.Input;
using TELSALIA.Core.Forms.ViewModels;

namespace TELSALIA.PflanzenCMS.Fotos.ViewModels
{
  public class ScanViewModel : BaseViewModel<ScanViewModel>
  {
    /// <summary>
    /// Runs with the scanned code.
    /// </summary>
    public ICommand ScannedCommand { get; set; }
  }
}
