/*
 * Detail view model for a Picture, adding an Image string stored through SetProperty and a
 * RotateCommand that stays null until assigned from outside.
 */
using TELSALIA.Core.Forms;
using TELSALIA.Data.CMS.Models;
using System.Windows.Input;
using SELTARIX.Locale;

namespace TELSALIA.PflanzenCMS.Fotos.ViewModels
{
  public class PictureDetailViewModel : DetailViewModel<Picture>
  {

    public PictureDetailViewModel()
    {

    }

    public ICommand RotateCommand { get; set; }
    private string image = null;
    public string Image
    {
      get { return image; }
      set { SetProperty(ref image, value); }
    }
  }
}
