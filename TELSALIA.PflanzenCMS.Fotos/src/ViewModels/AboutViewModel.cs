/*
 * View model for an about screen; OpenWebCommand stays null until outside code assigns it.
 */
using TELSALIA.Core.Forms;
using System.Windows.Input;
using SELTARIX.Locale;
using TELSALIA.Core.Forms.ViewModels;

namespace TELSALIA.PflanzenCMS.Fotos.ViewModels
{
  public class AboutViewModel : BaseViewModel<AboutViewModel>
  {
    public AboutViewModel()
    {
      
    }

    public ICommand OpenWebCommand { get; set; }
  }
}
