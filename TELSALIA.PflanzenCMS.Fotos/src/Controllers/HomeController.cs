/*
 * Builds the app's home page. It shows an article list that is paged through a search repository,
 * and it offers commands to open an article, to scan a barcode into the search term and to
 * download article data to the device. Index creates the view model, wires its commands and
 * schedules load. load fills the list and, on Wi-Fi, may offer a one-time download and a jump to
 * pending uploads. download first pages through the remote results to find articles whose cached
 * copy is missing or has another RowVersion, then fetches those articles in batches of 20 into the
 * cache, reporting progress and status through the view model. Privacy, ComingSoon and About build
 * simple pages.
 */
using Microsoft.AppCenter.Analytics;
using TELSALIA.Data.CMS;
using TELSALIA.Data.CMS.Models;
using TELSALIA.Library.Classes;
using TELSALIA.PflanzenCMS.Fotos.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using SELTARIX.Library;
using TELSALIA.Core.Forms.ViewModels;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;
using TELSALIA.PflanzenCMS.Fotos.Extensions;

namespace TELSALIA.PflanzenCMS.Fotos.Controllers
{

    public class HomeController : BaseController
    {
        /// <summary>
        /// Static, so every HomeController instance shares it for the life of the process; once
        /// cleared, load no longer asks about uploads.
        /// </summary>
        public static bool firstPage = true;
        /// <summary>
        /// Builds the search arguments shared by the list and the download: articles owned by the
        /// current member, with RowVersion selected so download can compare it with the cached
        /// article.
        /// </summary>
        protected Data.CMS.Models.SearchArgs getSearchArgs()
        {
            var settings = Kernel.Get<Services.ISettingsService>();
            var searchArgs = new Data.CMS.Models.SearchArgs(typeof(Data.CMS.Models.Article));
            searchArgs.Inactive = null;
            searchArgs.CultreInfo = null;
            searchArgs.OwnerMemberID = settings.MemberID;
            searchArgs.Select = new string[] { "RowVersion" };
            return searchArgs;
        }

        protected async Task load(MainMenuViewModel mainMenuViewModel, HomeIndexViewModel model, MasterDetailPage masterDetailPage)
        {
            using (model.BeginUpdate(null, null))
            {
                var searchRepository = UnitOfWork.Search;
                var searchArgs = getSearchArgs();

                // The download's remote paging also uses this page size, so changing it changes
                // how many items each indexing request fetches.
                model.Items.PageSize = 20;
                // Each page request searches with the current model.Term and the Title property
                // name, wrapped in Try.
                model.Items.LoadItems = async (search, pageIndex, pageSize) => await Try(() => searchRepository.Search(model.Term, pageIndex, pageSize, nameof(Data.CMS.Models.Article.Title), searchArgs));
                // Invalidation is delegated to the data context for the api/search path rather
                // than to the repository.
                model.Items.InvalidateItems = (pageIndex, pageSize) => Kernel.Get<Data.CMS.Interfaces.IContext>().Invalidate("api/search");
                await model.Items.Load();

                var connectivityService = Kernel.Get<SELTARIX.Library.Services.IConnectivityService>();
                // Both automatic prompts need a connected Wi-Fi link; DownloadCommand instead asks
                // before downloading over other connections.
                if (connectivityService.IsConnected && connectivityService.Wifi)
                {
                    var settings = Kernel.Get<Services.ISettingsService>();
                    if (!settings.Downloaded)
                    {
                        if (await DisplayQuery("Bestätigung", "Sollen die Artikeldaten auf das Gerät heruntergeladen werden?"))
                        {
                            settings.Downloaded = true;
                            await download(model, masterDetailPage);
                        }
                        // The flag is set whether the user accepts or declines, so the automatic
                        // download question comes up at most once per stored settings. It is also
                        // set before download runs, so an aborted or failed download is not
                        // offered again automatically.
                        settings.Downloaded = true;
                    }
                
                    // firstPage is cleared only when uploads exist, so while none are pending the
                    // check repeats on later loads.
                    if(firstPage)
                    {
                        if (await UnitOfWork.Uploads.Any())
                        {
                            if (await DisplayQuery("Bestätigung", "Es stehen Bilder zum Hochladen bereit. Jetzt hochladen?"))
                            {
                                await navigation.NavigateTo<UploadsController>(m => m.Index(masterDetailPage));
                            }
                            firstPage = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Locks navigation, gestures and the master page during the run and restores them in
        /// finally, even on exceptions. abortSignal goes to the model's update scope, and the loops
        /// check it after each item.
        /// </summary>
        protected async Task download(HomeIndexViewModel model, MasterDetailPage masterDetailPage)
        {
            var abortSignal = new Signal();
            try
            {
                NavigationPage.SetHasBackButton(View, false);
                View.IsBusy = true;
                masterDetailPage.IsGestureEnabled = false;
                masterDetailPage.IsEnabled = false;
                using (model.BeginUpdate("Herunterladen", abortSignal))
                {
                    model.ProgressBar = true;
                    // Two views over the same unit of work: the remote-only one fetches from the
                    // server, and the cache-only one reads and writes local copies.
                    var cacheOnlyUnitOfWork = new CacheOnlyUnitOfWork(UnitOfWork as UnitOfWork);
                    var remoteOnlyUnitOfWork = new RemoteOnlyUnitOfWork(UnitOfWork as UnitOfWork);
                    var remoteOnlySearchRepository = remoteOnlyUnitOfWork.Search;
                    var combinedProgress = new CombinedProgress();
                    combinedProgress.BeginProgress("index");
                    var toLoad = new List<Data.CMS.Models.Item>();
                    model.Status = "Artikellisten runterladen";
                    var pageIndex = 0;
                    var searchArgs = getSearchArgs();

                    var items = await remoteOnlySearchRepository.Search(null, pageIndex, model.Items.PageSize, nameof(Data.CMS.Models.Article.Title), searchArgs);
                    var itemsByArticleID = new Dictionary<long, Data.CMS.Models.Item>();
                    // total starts at the server's TotalCount and grows by one per queued article,
                    // so indexing and loading share one progress scale. Example: with 100 results
                    // and 30 stale, indexing ends at 100/130, about 77%, and each loaded article
                    // adds about 0.77%.
                    var total = items.TotalCount;
                    var count = 0;
                    // Paging stops when the server returns an empty page, not when TotalCount is
                    // reached.
                    while (items.Items.Count > 0)
                    {
                        // Caches the page together with the equivalent search call that produced
                        // it.
                        await cacheOnlyUnitOfWork.Cache(items, async m => await m.Search.Search(null, pageIndex, model.Items.PageSize, nameof(Data.CMS.Models.Article.Title), searchArgs));
                        foreach (var item in items.Items)
                        {
                            var article = await cacheOnlyUnitOfWork.Articles.Get(item.ID);
                            // Queues an item when there is no cached article or its RowVersion
                            // differs; unchanged articles are skipped.
                            if (article == null || article.RowVersion != item.RowVersion)
                            {
                                toLoad.Add(item);
                                total++;
                            }

                            // The indexer keeps the later item when the same article ID appears on
                            // two pages, for example when server data shifts between page requests.
                            itemsByArticleID[item.ID] = item;

                            count++;
                            combinedProgress.Progress("index", 100d / total * count);
                            model.Progress = combinedProgress.Percent / 100;

                            // This only leaves the item loop. The next page is still requested,
                            // and the check after that request ends the paging.
                            if (abortSignal.IsSet) break;
                        }
                        pageIndex++;
                        items = await remoteOnlySearchRepository.Search(null, pageIndex, model.Items.PageSize, nameof(Data.CMS.Models.Article.Title), searchArgs);
                        if (abortSignal.IsSet) break;
                    }

                    model.Status = "Artikeldaten laden";
                    var max = toLoad.Count;
                    var done = 0;
                    // With taskCount 1, one batch request is in flight at a time; raising it
                    // allows several parallel batches of up to 20 IDs.
                    int taskCount = 1;
                    List<Task<Data.CMS.Models.Article[]>> tasks = new List<Task<Data.CMS.Models.Article[]>>();
                    while (!abortSignal.IsSet && (toLoad.Count > 0 || tasks.Count > 0))
                    {
                        while (tasks.Count < taskCount && toLoad.Count > 0)
                        {
                            // Take is lazy, but both the ID array and Count() enumerate it before
                            // RemoveRange changes the list, so the same first items are fetched
                            // and removed.
                            var toLoadPage = toLoad.Take(20);
                            tasks.Add(remoteOnlyUnitOfWork.Articles.Get(toLoadPage.Select(m => m.ID).ToArray()));
                            toLoad.RemoveRange(0, toLoadPage.Count());
                        }

                        // WhenAny yields the first finished batch, so reading Result does not
                        // block; a faulted batch throws there and leaves through finally.
                        var finishedTask = await Task.WhenAny(tasks.ToArray());
                        tasks.Remove(finishedTask);
                        foreach (var article in finishedTask.Result)
                        {
                            await cacheOnlyUnitOfWork.Cache(article, async m => await m.Articles.Get(article.ArticleID));

                            count++;
                            done++;
                            combinedProgress.Progress("index", 100d / total * count);
                            model.Progress = combinedProgress.Percent / 100;
                            model.Status = $"Artikeldaten laden - {done}/{max}";

                            if (abortSignal.IsSet) break;
                        }
                        if (abortSignal.IsSet) break;
                    }

                }
                // Also runs after an abort, because the using block ends normally; the reload
                // shows whatever has been cached so far.
                model.Status = "Neu Laden";
                await model.Items.Reload();
            }
            finally
            {
                NavigationPage.SetHasBackButton(View, true);
                View.IsBusy = false;
                masterDetailPage.IsGestureEnabled = true;
                masterDetailPage.IsEnabled = true;
            }
            // Checked after finally has re-enabled the page, so the alert appears on a usable
            // screen.
            if (abortSignal.IsSet)
            {
                await DisplayAlert("Abbruch", "Der Vorgang wurde abgebrochen!", "OK");
            }
        }

        /// <summary>
        /// Prepares the model, wires the commands and hands load to TryIfAppears; the page is
        /// returned straight away.
        /// </summary>
        public Page Index(MainMenuViewModel mainMenuViewModel, MasterDetailPage masterDetailPage)
        {
            Analytics.TrackEvent("Home");
            var model = Kernel.Get<HomeIndexViewModel>();
            model.PrepareUpdate();
            model.SelectedCommand = new Command(async (item) =>
            {
                await navigation.NavigateTo<ArticlesController>(m => m.Details((item as Item).ID, masterDetailPage));
            });
            model.ScanCommand = new Command(async (item) =>
            {
                // Taps are ignored while the model is busy; the download command checks the same
                // flag.
                if (!model.Busy)
                    await navigation.NavigateTo<ScanController>(m => m.Index(new Command(async scanned =>
                    {
                        using (model.BeginUpdate("Suche läuft"))
                        {
                            // Closes the scanner page first, then uses the scanned value as the
                            // search term. If exactly one article matches, it opens directly with
                            // the term passed along.
                            await navigation.PopAsync();

                            model.Term = Convert.ToString(scanned);
                            await model.Items.Reload();

                            if (model.Items.Count == 1)
                            {
                                await navigation.NavigateTo<ArticlesController>(mm => mm.Details(model.Items.First().ID, masterDetailPage, model.Term));
                            }
                        }
                    }), "Barcode einscannen"));
            });
            model.DownloadCommand = new Command(async () =>
            {
                if (!model.Busy)
                {
                    var connectivityService = Kernel.Get<SELTARIX.Library.Services.IConnectivityService>();
                    if (!connectivityService.IsConnected)
                    {
                        await this.DisplayNotConnectedAlert();
                    }
                    else
                    {
                        if (await DisplayQuery("Bestätigung", "Artikeldaten wirklich auf das Gerät herunterladen?"))
                        {
                            // On Wi-Fi this downloads at once; otherwise it needs a second
                            // confirmation, and TryOrAbort wraps the run.
                            if (connectivityService.Wifi || (!connectivityService.Wifi && await DisplayQuery("Bestätigung", "Sie sind aktuell mit keinem WLAN verbunden! Trotzdem herunterladen?")))
                                await TryOrAbort(() => download(model, masterDetailPage));
                        }
                    }
                }
            });
            TryIfAppears(() => load(mainMenuViewModel, model, masterDetailPage));
            return Page(model, nameof(Index), "Artikel");
        }

        

        public Page Privacy()
        {
            Analytics.TrackEvent("Privacy");
            var model = new PrivacyViewModel();
            model.BaseUrl = Kernel.Get<Core.Forms.Services.IBaseService>().Url;
            model.Html = Kernel.Get<Core.Forms.Services.IBaseService>().ReadAllTextFromAsset("datenschutz.html");
            // Opening the privacy page also invalidates the Baskets data in the unit of work.
            UnitOfWork.Invalidate(m => m.Baskets);

            return Page(model, nameof(Privacy), "Datenschutz");
        }

        public Page ComingSoon()
        {
            Analytics.TrackEvent("ComingSoon");
            return Page(null, nameof(ComingSoon), "Kommt bald");
        }

        public Page About()
        {
            Analytics.TrackEvent("About");
            var model = new AboutViewModel();
            // The command opens a fixed web address with the device's URI handler.
            model.OpenWebCommand = new Command(() => Device.OpenUri(new System.Uri("https://www.vendor.example")));
            return Page(model, nameof(About), "Über uns");
        }
    }
}
