// Stands in for the maker's TELSALIA.Core.Forms: platform services and the core bindings.
using Ninject.Modules;
using SELTARIX.Library.Services;
using Xamarin.Forms;

namespace TELSALIA.Core.Forms.Services
{
    /// <summary>
    /// What the platform gives: the base address of its assets and their text.
    /// </summary>
    public interface IBaseService
    {
        string Url { get; }
        string ReadAllTextFromAsset(string filename);
    }

    public interface INavigationService
    {
        INavigation XamarinFormsNavigation { get; }
    }

    public class XamarinFormsNavigationService : INavigationService
    {
        public INavigation XamarinFormsNavigation { get; set; }
    }
}

namespace TELSALIA.Core.Forms.Modules
{
    public class CoreModule : NinjectModule
    {
        public override void Load()
        {
            Bind<IConnectivityService>().To<ConnectivityService>();
        }
    }
}
