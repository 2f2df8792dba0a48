/*
 * View model for a browser page with two strings, Source and Html. Both are null until set, and
 * nothing here decides which one a view uses.
 */
using TELSALIA.Core.Forms.ViewModels;

namespace TELSALIA.PflanzenCMS.Fotos.ViewModels
{
  public class BrowserBrowseViewModel : BaseViewModel<BrowserBrowseViewModel>
  {
    public BrowserBrowseViewModel()
    {

    }
    private string source = null;
    public string Source
    {
      get { return source; }
      set { SetProperty(ref source, value); }
    }
    private string html = null;
    public string Html
    {
      get { return html; }
      set { SetProperty(ref html, value); }
    }
  }
}
