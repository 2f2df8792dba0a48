/*
 * Shows currencies in a paged list page whose items come from the currency repository.
 */
using TELSALIA.Core.Forms.ViewModels;
using TELSALIA.Data.CMS.Models;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace TELSALIA.PflanzenCMS.Fotos.Controllers
{
    public class CurrenciesController : BaseController
    {
        #region Index
        public Page Index()
        {
            var model = new CRUDListViewModel<Currency>();

            model.PopulateList += Model_PopulateList;

            IfAppears(async () => await model.Populate());

            return Page(model, "Index", "Währungen");
        }

        /// <summary>
        /// Passes the list's search, page index and page size to FindAll, wrapped in Try.
        /// </summary>
        private Task Model_PopulateList(object sender, PopulateListEventArgs args)
        {
            return Try(async () => await UnitOfWork.Currencies.FindAll(args.Search, args.PageIndex, args.PageSize));
        }
        #endregion
    }
}
