/*
 * Opens a scan page under the given title, whose view model holds the command to run for each
 * scan.
 */
using System.Windows.Input;
using TELSALIA.Core.Forms.Controllers;
using TELSALIA.PflanzenCMS.Fotos.ViewModels;
using Xamarin.Forms;

namespace TELSALIA.PflanzenCMS.Fotos.Controllers
{
    public class ScanController : BaseController
    {
        public Page Index(ICommand scanned, string title)
        {
            return Page(new ScanViewModel {ScannedCommand = scanned}, title);
        }
    }
}
