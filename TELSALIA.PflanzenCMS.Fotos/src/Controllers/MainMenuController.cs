/*
 * Builds the app's side menu: a MainMenuViewModel filled with primary and secondary entries, whose
 * commands mostly swap the detail page of the given MasterDetailPage and then close the menu.
 * Navigation entries get their pages from other controllers through GetNavigationPage. The cache
 * and sign-out entries resolve their services from the Ninject kernel only when they run. The same
 * model instance goes to the home page and to the login callback, so signing in again updates the
 * menu's LoggedIn flag and logo. A handler on IsPresentedChanged refreshes the count on the upload
 * entry whenever the menu opens.
 */
using System;
using System.Diagnostics;
using System.Linq;
using TELSALIA.Core.Forms.Controllers;
using TELSALIA.PflanzenCMS.Fotos.Extensions;
using TELSALIA.PflanzenCMS.Fotos.Services;
using TELSALIA.PflanzenCMS.Fotos.ViewModels;
using Ninject;
using SELTARIX.Library.Services;

namespace TELSALIA.PflanzenCMS.Fotos.Controllers
{
    public class MainMenuController : BaseController
    {
        public Xamarin.Forms.Page Index(Xamarin.Forms.MasterDetailPage masterDetailPage)
        {
            var model = Kernel.Get<MainMenuViewModel>();
            model.Items.Add(new TELSALIA.Core.Forms.ViewModels.PrimaryMenuItem
            {
                Title = "Artikel",
                Icon = "shoppingcart80x80.png",
                Info = "Artikel und Varianten",
                Command = new Xamarin.Forms.Command(() =>
                {
                    // Hands this same menu model and host page to the home page.
                    masterDetailPage.Detail = GetNavigationPage<HomeController>(m => m.Index(model, masterDetailPage));
                    masterDetailPage.IsPresented = false;
                })
            });
            model.Items.Add(new TELSALIA.Core.Forms.ViewModels.PrimaryMenuItem
            {
                Title = "Währungen",
                Icon = "shoppingcart80x80.png",
                Info = "Währungen",
                Command = new Xamarin.Forms.Command(() =>
                {
                    masterDetailPage.Detail = GetNavigationPage<CurrenciesController>(m => m.Index());
                    masterDetailPage.IsPresented = false;
                })
            });
            model.Items.Add(new TELSALIA.Core.Forms.ViewModels.PrimaryMenuItem
            {
                Title = "Hochladen",
                Icon = "upload60x60.png",
                Command = new Xamarin.Forms.Command(() =>
                {
                    masterDetailPage.Detail = GetNavigationPage<UploadsController>(m => m.Index(masterDetailPage));
                    masterDetailPage.IsPresented = false;
                })
            });
            // Taken right after the upload entry is added, so it refers to that entry; the
            // IsPresentedChanged handler below writes the upload count to it.
            var uploadsMenuItem = model.Items.Last();
            model.Items.Add(new TELSALIA.Core.Forms.ViewModels.PrimaryMenuItem
            {
                Title = "Über uns",
                Info = "Informationen über diese App",
                Icon = "gslogoblaetter80x80.png",
                Command = new Xamarin.Forms.Command(() =>
                {
                    masterDetailPage.Detail = GetNavigationPage<HomeController>(m => m.About());
                    masterDetailPage.IsPresented = false;
                })
            });
            model.Items.Add(new TELSALIA.Core.Forms.ViewModels.SecondaryMenuItem
            {
                Title = "Cache löschen",
                Icon = "trash80x80.png",
                Command = new Xamarin.Forms.Command(async () =>
                {
                    // Without a connection the cache is left untouched and only a notice is shown.
                    var connectivity = Kernel.Get<IConnectivityService>();
                    if (!connectivity.IsConnected)
                        await this.DisplayNotConnectedAlert();
                    else
                    {
                        Kernel.Get<TELSALIA.Data.CMS.Interfaces.IContext>().InvalidateAll();
                        await DisplayAlert("Meldung", "Cache wurde gelöscht", "OK");
                    }
                    // Runs after either branch, so the menu closes once the alert has been
                    // dismissed.
                    masterDetailPage.IsPresented = false;
                })
            });
            model.Items.Add(new TELSALIA.Core.Forms.ViewModels.SecondaryMenuItem
            {
                Title = "Datenschutz",
                Icon = "privacy80x80.png",
                Command = new Xamarin.Forms.Command(async () =>
                {
                    masterDetailPage.Detail = GetNavigationPage<HomeController>(m => m.Privacy());
                    masterDetailPage.IsPresented = false;
                })
            });
            model.Items.Add(new TELSALIA.Core.Forms.ViewModels.SecondaryMenuItem
            {
                Title = "Abmelden",
                Icon = "signout80x80.png",
                Command = new Xamarin.Forms.Command(() =>
                {
                    var uow = Kernel.Get<TELSALIA.Data.CMS.Interfaces.IUnitOfWork>();
                    var settings = Kernel.Get<ISettingsService>();
                    // The token is cleared in both the unit of work and the settings service
                    // before the login page is shown.
                    uow.Token = null;
                    settings.Token = null;
                    masterDetailPage.IsPresented = false;
                    masterDetailPage.Detail = GetNavigationPage<AccountController>(m => m.Login(new Args.LoginArgs
                    {
                        LoggedIn = () =>
                        {
                            // After a successful login the detail returns to the home page with
                            // the same model, and that model's LoggedIn flag is then set. The logo
                            // is set only when the settings hold a logo ID, sized to 301 by 63.
                            masterDetailPage.Detail = GetNavigationPage<HomeController>(mm => mm.Index(model, masterDetailPage));
                            model.LoggedIn = true;
                            if (settings.LogoID.HasValue)
                                model.Logo = new TELSALIA.Data.CMS.Models.PictureEntityReference(settings.LogoID.Value, settings.LogoUrl).Size(301, 63, TELSALIA.Data.CMS.ScaleMode.None);
                        },
                        NeedEndpoint = true,
                        MinimumVersion = "1.4.0.41831"
                    }));
                        
                })
            });
            // Fires on both opening and closing, but only opening reloads the upload count from
            // the unit of work.
            masterDetailPage.IsPresentedChanged += async (sender, e) =>
            {
                if (masterDetailPage.IsPresented)
                {
                    if (uploadsMenuItem != null)
                    {
                        uploadsMenuItem.Count = await UnitOfWork.Uploads.Count();
                        Debug.WriteLine("Mainmenu appeared: " + uploadsMenuItem.Count);
                    }
                }
            };
            // Device.OnPlatform supplies the menu icon on iOS only and null on Android and Windows
            // Phone.
            return Page(model, nameof(Index), "Menü", Xamarin.Forms.Device.OnPlatform("menuohneschatten30x30.png", null, null));
        }
    }
}
