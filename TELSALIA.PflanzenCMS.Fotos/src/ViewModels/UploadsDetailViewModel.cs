/*
 * Bindable state for viewing an Upload: the image source, a rotation starting at 0 and a scale
 * starting at 1, each set through SetProperty. It also holds a rotate command that its user
 * assigns.
 */
using System.Windows.Input;
using TELSALIA.PflanzenCMS.Fotos.Models;

namespace TELSALIA.PflanzenCMS.Fotos.ViewModels
{
  public class UploadsDetailViewModel : BaseEntityViewModel<UploadsDetailViewModel, Upload>
  {
    public ICommand RotateCommand { get; set; }

    private string image = null;
    public string Image
    {
      get { return image; }
      set { SetProperty(ref image, value); }
    }
    private int rotation = 0;
    public int Rotation
    {
      get { return rotation; }
      set { SetProperty(ref rotation, value); }
    }
    private double scale = 1;
    public double Scale
    {
      get { return scale; }
      set { SetProperty(ref scale, value); }
    }
  }
}
