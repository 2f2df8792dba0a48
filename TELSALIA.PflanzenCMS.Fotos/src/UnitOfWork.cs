using TELSALIA.Data.CMS.Interfaces;
using TELSALIA.PflanzenCMS.Fotos.Interfaces;

namespace TELSALIA.PflanzenCMS.Fotos
{
    /// <summary>
    /// The CMS unit of work with the upload queue on the device.
    /// </summary>
    public class UnitOfWork : TELSALIA.Data.CMS.UnitOfWork, Interfaces.IUnitOfWork
    {
        public UnitOfWork(IContext context, IUploadsRepository uploads) : base(context)
        {
            Uploads = uploads;
        }

        public IUploadsRepository Uploads { get; }
    }
}
