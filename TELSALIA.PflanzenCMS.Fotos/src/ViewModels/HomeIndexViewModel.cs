/*
 * View model for the home list of Item entries, built on BaseItemsViewModel<Item>, with a search
 * Term and selection, scan and download commands that stay null until assigned from outside.
 */
using TELSALIA.Core.Forms;
using TELSALIA.Core.Forms.ViewModels;
using TELSALIA.Data.CMS.Models;
using TELSALIA.Library.Classes;
using TELSALIA.PflanzenCMS.Fotos.Args;
using TELSALIA.PflanzenCMS.Fotos.Views;
using System.Windows.Input;
using SELTARIX.Locale;
using Xamarin.Forms;

namespace TELSALIA.PflanzenCMS.Fotos.ViewModels
{
  public class HomeIndexViewModel : BaseItemsViewModel<Item>
  {
    public HomeIndexViewModel()
    {
      
    }
    public ICommand SelectedCommand { get; set; }
    public ICommand ScanCommand { get; set; }
    public ICommand DownloadCommand { get; set; }

    private string term = null;
    public string Term
    {
      get { return term; }
      set { SetProperty(ref term, value); }
    }

  }
}
