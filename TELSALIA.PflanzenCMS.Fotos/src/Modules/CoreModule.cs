using Ninject.Modules;
using TELSALIA.PflanzenCMS.Fotos.Interfaces;
using TELSALIA.PflanzenCMS.Fotos.Repositories;
using TELSALIA.PflanzenCMS.Fotos.Services;

namespace TELSALIA.PflanzenCMS.Fotos.Modules
{
    public class CoreModule : NinjectModule
    {
        public override void Load()
        {
            Bind<ISettingsService>().To<SettingsService>().InSingletonScope();
            Bind<IUploadsRepository>().To<UploadsRepository>().InSingletonScope();
            // One instance for both interfaces, so a token set or cleared through either is the
            // one every controller uses.
            Bind<IUnitOfWork, Data.CMS.Interfaces.IUnitOfWork>().To<UnitOfWork>().InSingletonScope();
        }
    }
}
