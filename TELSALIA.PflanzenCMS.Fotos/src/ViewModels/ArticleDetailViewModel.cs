/*
 * Detail view model for an Article, with grouped photos in a paginated collection created at
 * construction, a search Term, and a key filter.
 */
using TELSALIA.Data.CMS.Models;
using TELSALIA.Library.Classes;
using System.Windows.Input;

namespace TELSALIA.PflanzenCMS.Fotos.ViewModels
{
  public class ArticleDetailViewModel : DetailViewModel<Article>
  {
    public ArticleDetailViewModel()
    {
      Photos = new PaginatedCollection<ArticlePhotosGroup>();
    }

    public ICommand UploadsCommand { get; set; }
    public ICommand CreateCommand { get; set; }
    public ICommand SelectedCommand { get; set; }

    public ICommand DeleteCommand { get; set; }
   
    public PaginatedCollection<ArticlePhotosGroup> Photos { get; set; }

    private string term = null;
    public string Term
    {
      get { return term; }
      set { SetProperty(ref term, value); }
    }

    /// <summary>
    /// Lowers both sides to compare without regard to case. A null or empty term accepts every key;
    /// otherwise the key passes if Value, EAN or Info contains the term, and null fields are
    /// skipped. Example: term "RO" against Value "Rose" finds "ro" inside "rose", so the result is
    /// true. The method uses the term parameter, not the Term property.
    /// </summary>
    public bool Filtered(string term, ArticleKey key)
    {
      if (string.IsNullOrEmpty(term))
        return true;
      string lowerTerm = term.ToLower();
      if (key.Value != null && key.Value.ToLower().Contains(lowerTerm))
        return true;
      if (key.EAN != null && key.EAN.ToLower().Contains(lowerTerm))
        return true;
      if (key.Info != null && key.Info.ToLower().Contains(lowerTerm))
        return true;
      return false;
    }
  }
}
