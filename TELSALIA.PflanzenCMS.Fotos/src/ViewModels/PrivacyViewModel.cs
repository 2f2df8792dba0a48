/*
 * Two bindable strings, BaseUrl and Html, both null at first; each setter passes the new value to
 * the base class's SetProperty.
 */
using TELSALIA.Core.Forms.ViewModels;

namespace TELSALIA.PflanzenCMS.Fotos.ViewModels
{
  public class PrivacyViewModel : BaseViewModel<PrivacyViewModel>
  {
    private string baseUrl = null;
    public string BaseUrl
    {
      get { return baseUrl; }
      set { SetProperty(ref baseUrl, value); }
    }
    private string html = null;
    public string Html
    {
      get { return html; }
      set { SetProperty(ref html, value); }
    }
  }
}
