/*
 * A list view model of Upload items with a Header text set through SetProperty and four commands.
 * All of them are null until whoever builds the view model assigns them.
 */
using System.Windows.Input;
using TELSALIA.Core.Forms.ViewModels;
using TELSALIA.PflanzenCMS.Fotos.Models;

namespace TELSALIA.PflanzenCMS.Fotos.ViewModels
{
  public class UploadsIndexViewModel : BaseItemsViewModel<Upload>
  {
    public ICommand UploadCommand { get; set; }
    public ICommand ArticlesCommand { get; set; }
    public ICommand SelectedCommand { get; set; }
    public ICommand DeleteCommand { get; set; }

    /// <summary>
    /// Shown above the list; null hides it.
    /// </summary>
    private string header = null;
    public string Header
    {
      get { return header; }
      set { SetProperty(ref header, value); }
    }
  }
}
