/*
 * Lets any controller show the same German no-internet alert, which has a single OK button.
 */
using System.Threading.Tasks;
using TELSALIA.Core.Forms.Controllers;

namespace TELSALIA.PflanzenCMS.Fotos.Extensions
{
    public static class ControllerExtensions
    {
        public static Task DisplayNotConnectedAlert(this BaseController controller)
        {
            return controller.DisplayAlert("Fehler", "Sie sind aktuell nicht mit dem Internet verbunden.", "OK");
        }
    }
}
