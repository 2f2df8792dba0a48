/*
 * Registers the Android implementations of the base and media service interfaces with Ninject,
 * each as one shared instance per kernel.
 */
using TELSALIA.Core.Forms.Services;
using GS_PflanzenCMS.Fotos.Droid.Services;
using TELSALIA.PflanzenCMS.Fotos.Services;
using Ninject.Modules;

namespace GS_PflanzenCMS.Fotos.Droid.Modules {
    public class PlatformModule : NinjectModule {
        public override void Load() {
            Bind<IBaseService>().To<BaseService>().InSingletonScope();
            Bind<IMediaService>().To<MediaService>().InSingletonScope();
        }
    }
}
