/*
 * Registers navigation with Ninject: the module keeps the Xamarin.Forms INavigation passed to its
 * constructor, and Load wraps it in a single XamarinFormsNavigationService bound as
 * INavigationService.
 */
using TELSALIA.Core.Forms.Services;
using Ninject.Modules;
using Xamarin.Forms;

namespace TELSALIA.PflanzenCMS.Fotos.Modules
{
  public class NavigationModule : NinjectModule
  {
    private readonly INavigation xamarinFormsNavigation;

    public NavigationModule(INavigation xamarinFormsNavigation)
    {
      this.xamarinFormsNavigation = xamarinFormsNavigation;
    }

    public override void Load()
    {
      var navigationService = new XamarinFormsNavigationService
      {
        XamarinFormsNavigation = xamarinFormsNavigation
      };

      // The lambda hands back the instance built above, so every resolution returns that one
      // object.
      Bind<INavigationService>().ToMethod(m => navigationService).InSingletonScope();
    }
  }
}
