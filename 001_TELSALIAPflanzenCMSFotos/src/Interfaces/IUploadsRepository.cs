using GS.Data.CMS.Models;
using GS.Library.Classes;
using TELSALIA.PflanzenCMS.Fotos.Models;
using System.Threading.Tasks;

namespace TELSALIA.PflanzenCMS.Fotos.Interfaces
{
    public interface IUploadsRepository : IRepository<Upload>
    {
        /// <summary>
        /// Both the article and its key are passed, so lookups can be narrowed by either.
        /// </summary>
        Task<Paginated<Upload>> FindAllForArticle(Article article, ArticleKey articleKey, string search, int pageIndex, int pageSize, string orderBy);
        /// <summary>
        /// Any and Count let callers check for stored uploads without loading pages.
        /// </summary>
        Task<bool> Any();
        Task<int> Count();
    }
}
