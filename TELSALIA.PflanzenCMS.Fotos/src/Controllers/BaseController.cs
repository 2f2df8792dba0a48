/*
 * Gives every controller here a UnitOfWork that is resolved from the Kernel on each access.
 */
using TELSALIA.PflanzenCMS.Fotos.Interfaces;

namespace TELSALIA.PflanzenCMS.Fotos.Controllers
{
    public class BaseController : TELSALIA.Core.Forms.Controllers.BaseController
    {
        public IUnitOfWork UnitOfWork { get { return Kernel.Get<IUnitOfWork>(); } }
    }
}
