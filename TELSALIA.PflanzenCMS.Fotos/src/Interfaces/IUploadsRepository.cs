/*
 * Upload repository that adds paged lookup of uploads by article, plus existence and count
 * queries.
 */
using TELSALIA.Data.CMS.Models;
using TELSALIA.Library.Classes;
using TELSALIA.PflanzenCMS.Fotos.Models;
using System.Threading.Tasks;

namespace TELSALIA.PflanzenCMS.Fotos.Interfaces
{
    public interface IUploadsRepository : IRepository<Upload>
    {
        /// <summary>
        /// Only the article is required; callers who omit the rest get the first page of 20,
        /// unfiltered and unordered.
        /// </summary>
        Task<Paginated<Upload>> FindAllForArticle(Article article, ArticleKey articleKey = null, string search = null, int pageIndex = 0, int pageSize = 20, string orderBy = null);
        Task<bool> Any();
        Task<int> Count();
    }
}
