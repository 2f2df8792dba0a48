/*
 * Extends the CMS data layer's unit of work with an uploads repository.
 */
namespace TELSALIA.PflanzenCMS.Fotos.Interfaces
{
    public interface IUnitOfWork : Data.CMS.Interfaces.IUnitOfWork
    {
        IUploadsRepository Uploads { get; }
    }
}
