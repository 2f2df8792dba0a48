/*
 * Builds the dependency container and the root UI when the app is constructed. It registers a
 * naming-convention view resolver, creates a Ninject kernel from three modules and reads stored
 * settings. A master-detail root gets its menu from MainMenuController; the detail page is the
 * login flow when settings say the user is logged out, otherwise the home page. A successful login
 * swaps in the home page and refreshes the menu. OnStart then starts AppCenter.
 */
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using TELSALIA.Core.Forms.Classes;
using TELSALIA.Data.CMS;
using TELSALIA.Data.CMS.Models;
using TELSALIA.PflanzenCMS.Fotos.Args;
using TELSALIA.PflanzenCMS.Fotos.Controllers;
using TELSALIA.PflanzenCMS.Fotos.Interfaces;
using TELSALIA.PflanzenCMS.Fotos.ViewModels;
using Ninject;
using Ninject.Modules;
using Ninject.Planning.Bindings;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net;
using System.Linq;
using Xamarin.Forms.PlatformConfiguration;
using TELSALIA.PflanzenCMS.Fotos.Modules;
using TELSALIA.PflanzenCMS.Fotos.Services;
using CoreModule = TELSALIA.PflanzenCMS.Fotos.Modules.CoreModule;

namespace TELSALIA.PflanzenCMS.Fotos
{
    public partial class App : Application, TELSALIA.Library.Interfaces.IApp
    {
        /// <summary>
        /// Wraps the Ninject StandardKernel; services are resolved through it after construction.
        /// </summary>
        public TELSALIA.Library.Interfaces.IKernel Kernel { get; set; }

        /// <summary>
        /// Screen densities passed in by the platform, set once in the constructor.
        /// </summary>
        public int DpiX { get; set; }
        public int DpiY { get; set; }

        public App(int dpix, int dpiy, params NinjectModule[] platformModules)
        {
            InitializeComponent();

            DpiX = dpix;
            DpiY = dpiy;

            #region Register ViewEngine Resolver
            // Views are found by naming convention, so a view class must live in
            // TELSALIA.PflanzenCMS.Fotos.Views.<controller>.<view> or Type.GetType yields null.
            ViewEngine.Resolvers.Add((controller, view) => Type.GetType(string.Format("TELSALIA.PflanzenCMS.Fotos.Views.{0}.{1}", controller, view)));
            #endregion

            // Set before the kernel and controllers run, since they may reach the app through
            // TELSALIA.Library.App.Current.
            TELSALIA.Library.App.Current = this;

            // platformModules are loaded only at the end of the constructor, so their bindings are
            // absent while settings, pages and the unit of work are resolved below.
            var standardKernel = new StandardKernel(new CoreModule(), new CMSModule(), new TELSALIA.Core.Forms.Modules.CoreModule());
            Kernel = new NinjectKernel(standardKernel);

            ISettingsService settings = Kernel.Get<ISettingsService>();

            MasterDetailPage rootPage = new MasterDetailPage();
            rootPage.Master = BaseController.GetPage<MainMenuController>(m => m.Index(rootPage));

            // Index must leave a MainMenuViewModel as the menu's binding context; otherwise the
            // cast yields null and the next line throws.
            var mainMenuViewModel = rootPage.Master.BindingContext as MainMenuViewModel;

            mainMenuViewModel.LoggedIn = settings.LoggedIn;
            // The logo is set only when a LogoID is stored, sized 301 by 63 with AspectFill;
            // otherwise Logo is left unset.
            if (settings.LogoID.HasValue) mainMenuViewModel.Logo = new PictureEntityReference(settings.LogoID.Value, settings.LogoUrl, PictureDisplayMode.Custom).Size(301, 63, ScaleMode.AspectFill);

            rootPage.Detail = !settings.LoggedIn ? BaseController.GetNavigationPage<AccountController>(m => m.Login(new LoginArgs()
			{
				LoggedIn = () =>
				{
					// LoggedIn is set inside the page factory, so the menu switches to its
					// logged-in state before the home view is built.
					rootPage.Detail = BaseController.GetNavigationPage<HomeController>(mm =>
					{
						mainMenuViewModel.LoggedIn = true;
						return mm.Index(mainMenuViewModel, rootPage);
					});

					// Settings are read when the callback runs, so this uses the logo values held
					// after login.
					if (settings.LogoID.HasValue) mainMenuViewModel.Logo = new PictureEntityReference(settings.LogoID.Value, settings.LogoUrl, PictureDisplayMode.Custom).Size(301, 63, ScaleMode.AspectFill);
				},
				NeedEndpoint = true,
				MinimumVersion = "1.4.0.41831"
			})) : BaseController.GetNavigationPage<HomeController>(m => m.Index(mainMenuViewModel, rootPage));

            // Set UnitOfWork Credentials
            var unitOfWork = Kernel.Get<IUnitOfWork>();
            // Token and endpoint are taken from settings as they stand at startup.
            unitOfWork.Token = settings.Token;
            unitOfWork.EndPoint = settings.EndPoint;

            standardKernel.Load(platformModules);
            MainPage = rootPage;
        }

        protected override void OnStart()
        {
            #region AppCenter
            // Starts Analytics and Crashes with one string carrying both platform keys; the call
            // is skipped if either is empty.
            if (!string.IsNullOrEmpty("{ANDROID_APP_SECRET}") && !string.IsNullOrEmpty("{IOS_APP_SECRET}")) AppCenter.Start($"android={"{ANDROID_APP_SECRET}"};ios={"{IOS_APP_SECRET}"}", typeof(Analytics), typeof(Crashes));
            #endregion
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
