/*
 * Generic asynchronous create, read, update and delete contract over Entity types, plus a paged
 * text search returning Paginated results.
 */
using TELSALIA.Library.Classes;
using TELSALIA.PflanzenCMS.Fotos.Models;
using System.Threading.Tasks;

namespace TELSALIA.PflanzenCMS.Fotos.Interfaces
{
    public interface IRepository<T> where T : Entity
    {
        /// <summary>
        /// orderBy is optional and defaults to null when callers omit it.
        /// </summary>
        Task<Paginated<T>> FindAll(string search, int pageIndex, int pageSize, string orderBy = null);
        Task<T> Get(long id);
        Task<T> Create(T entity);
        Task<T> Update(T entity);
        Task Delete(T entity);
    }
}
