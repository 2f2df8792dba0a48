/*
 * Main menu state: MenuItem entries in a collection created empty by the constructor, a Logo
 * string, and a LoggedIn flag that starts false.
 */
using TELSALIA.Core.Forms.ViewModels;
using TELSALIA.Data.CMS.Models;
using TELSALIA.Library.Classes;

namespace TELSALIA.PflanzenCMS.Fotos.ViewModels
{
  public class MainMenuViewModel : BaseViewModel<MainMenuViewModel>
  {
    public MainMenuViewModel()
    {
      Items = new ObservableCollection<MenuItem>();
    }

    /// <summary>
    /// The setter lets callers replace the whole collection, and that replacement bypasses
    /// SetProperty.
    /// </summary>
    public ObservableCollection<MenuItem> Items { get; set; }
    private string logo = null;
    public string Logo
    {
      get { return logo; }
      set { SetProperty(ref logo, value); }
    }

    private bool loggedIn = false;
    public bool LoggedIn
    {
      get { return loggedIn; }
      set { SetProperty(ref loggedIn, value); }
    }

  }
}
