/*
 * Drives the app end to end, one user job per test: each test gets a phone from Phone.Start
 * (signed in unless asked otherwise), works the pages through their view models, controls and
 * menu, and checks what the pages, the queue of uploads, the cache and the server hold afterwards.
 * Reads in the app go through UnitOfWork, so a value cached under a key such as
 * "api/articles/{id},id=11" is answered without the server until something drops it. Several tests
 * depend on exactly that: a refresh or a delete has to drop the cached entry, while offline reads
 * have to find one. State that outlives a test, such as the static AccountController.LinkRegister,
 * is put back before the test ends.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using GS_PflanzenCMS.Fotos.Droid;
using TELSALIA.Core.Forms.Controls;
using TELSALIA.Core.Forms.ViewModels;
using IContext = TELSALIA.Data.CMS.Interfaces.IContext;
using TELSALIA.Data.CMS.Models;
using TELSALIA.PflanzenCMS.Fotos.Controllers;
using TELSALIA.PflanzenCMS.Fotos.Interfaces;
using TELSALIA.PflanzenCMS.Fotos.Services;
using TELSALIA.PflanzenCMS.Fotos.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using static TELSALIA.PflanzenCMS.Fotos.Tests.Phone;

namespace TELSALIA.PflanzenCMS.Fotos.Tests
{
    /// <summary>
    /// One test a job, acting as the user on the pages started from MainActivity.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// The titles of the pages on screen, outermost first, so the menu's title always leads and
        /// the shown page's title follows.
        /// </summary>
        private static string[] titles() => FormsAppCompatActivity.VisiblePages.Select(m => m.Title).ToArray();

        [Fact]
        public async Task StartShowsLoginUntilSignedInThenHome()
        {
            await using var phone = await Phone.Start(signIn: false);
            // Without a stored sign-in, the menu sits beside the login page.
            await Until(() => titles().SequenceEqual(new[] { "Menü", "Anmeldung" }));

            await phone.SignIn();
            // Starting the activity again after signing in must skip the login page, so the
            // sign-in has to outlive the restart.
            Activity.Start<MainActivity>();
            await Until(() => titles().SequenceEqual(new[] { "Menü", "Artikel" }));
        }

        [Fact]
        public async Task SignInStoresTokenAndShowsHomeWithLogo()
        {
            await using var phone = await Phone.Start(signIn: false);
            await phone.SignIn();

            var menu = (MainMenuViewModel)Root.Master.BindingContext;
            Assert.True(menu.LoggedIn);
            // The logo address is built like FilesRepository.Url, here for file 100 at 301 by 63.
            // Only the start is compared because mode, scale and revision follow in the query.
            Assert.StartsWith(phone.Url.TrimEnd('/') + "/api/files/100?width=301&height=63", menu.Logo);
            // The path is the query that Repository.read builds for FindAll(null, 0, 10): a null
            // search becomes "" through UnitOfWork.Format, so it reads
            // "search=&pageIndex=0&pageSize=10".
            Assert.NotEmpty(await phone.Get("api/currencies?search=&pageIndex=0&pageSize=10"));
            // The token kept in settings and the one the unit of work sends must be the same
            // value.
            Assert.Equal(new SettingsService().Token, Kernel.Get<IUnitOfWork>().Token);
            Assert.Equal("Baumschule Grünwald", new SettingsService().Member);
        }

        [Fact]
        public async Task ArticleListSearchesRefreshesAndOpensDetails()
        {
            await using var phone = await Phone.Start();
            var home = await Visible<HomeIndexViewModel>(m => m.Ready);
            Assert.Equal(new[] { "Acer platanoides", "Buxus sempervirens", "Fagus sylvatica", "Hydrangea macrophylla", "Lavandula angustifolia", "Rosa Gloria Dei" }, home.Items.Select(m => m.Title));

            var searchBar = Top.FindByName<SearchBar>("searchBar");
            searchBar.Text = "hortensie";
            searchBar.OnSearchButtonPressed();
            await Until(() => home.Items.Count == 1);
            var articles = Kernel.Get<IUnitOfWork>().Articles;
            // Storing the article with the path "Photos" makes the server give it a new
            // RowVersion, which the refreshed list has to show.
            var changed = await articles.Update(await articles.Get(16), new[] { nameof(Article.Photos) });
            var listView = Top.FindByName<ListViewEx>("listView");
            listView.BeginRefresh();
            // The search page is cached by UnitOfWork.Read, so the new RowVersion can only appear
            // if the refresh drops the loaded pages before loading again.
            // PaginatedCollection.Reload calls InvalidateItems for each loaded page.
            await Until(() => !listView.IsRefreshing && home.Items.Count == 1 && home.Items.First().RowVersion == changed.RowVersion);

            await Open(16);
            Assert.Equal("Hydrangea macrophylla", Top.Title);
        }

        [Fact]
        public async Task OfferedDownloadKeepsListAndDetailsOffline()
        {
            await using var phone = await Phone.Start(signIn: false);
            // The answer "Ja" is arranged before sign-in so that it accepts the offer to download
            // the article data.
            Tap("Ja");
            await phone.SignIn();
            Assert.Single(Shown(), m => m.Message == "Sollen die Artikeldaten auf das Gerät heruntergeladen werden?");

            // With the server gone, the list and the details of article 11 can only come from what
            // the download put in the cache.
            await phone.StopServer();
            Menu("Artikel");
            var details = await Open(11);
            Assert.Equal(new[] { "Acer platanoides", "Hochstamm", "Solitär" }, details.Photos.Select(m => m.LongName));
            // Opening the list and details offline must not ask again, so the question has been
            // shown exactly once.
            Assert.Single(Shown(), m => m.Message == "Sollen die Artikeldaten auf das Gerät heruntergeladen werden?");
        }

        [Fact]
        public async Task ScanFindsTheOneArticleOfTheCode()
        {
            await using var phone = await Phone.Start();
            var home = await Visible<HomeIndexViewModel>(m => m.Ready);
            home.ScanCommand.Execute(null);
            await Until(() => Top.Title == "Barcode einscannen");

            var code = Top.FindByName<Entry>("code");
            code.Text = "4006381333955";
            code.SendCompleted();
            var details = await Visible<ArticleDetailViewModel>(m => m.Ready && m.Entity != null);
            Assert.Equal("Fagus sylvatica", Top.Title);
            // A code that matches one article opens its details directly and stays in the list's
            // search term.
            Assert.Equal("4006381333955", home.Term);
            Assert.Equal(new[] { "Heckenpflanze" }, details.Photos.Select(m => m.LongName));
        }

        [Fact]
        public async Task DetailsGroupPhotosByArticleAndMatchingKeys()
        {
            await using var phone = await Phone.Start();
            var details = await Open(11);
            // One group for the article's own photos and one for each key, counted by photos: the
            // article and its first key have one each, its second key none.
            Assert.Equal(new[] { 1, 1, 0 }, details.Photos.Select(m => m.Count));

            var searchBar = Top.FindByName<SearchBar>("searchBar");
            searchBar.Text = "solit";
            searchBar.OnSearchButtonPressed();
            // The search filters the groups, leaving only the key whose name matches.
            await Until(() => details.Photos.Count == 1);
            Assert.Equal("Solitär", details.Photos[0].LongName);
        }

        [Fact]
        public async Task NewPhotoIsSizedTurnedAndQueued()
        {
            await using var phone = await Phone.Start();
            phone.Gallery(64, 48);
            var details = await Open(11);
            var group = details.Photos[1];

            var create = await Queue(details, group, turns: 1);
            // The gallery image is 64 by 48 and one quarter turn gives 90 degrees. Scale is 64/48
            // because a turned image has its sides swapped.
            Assert.Equal((64, 48, 90, 64 / 48d), (create.Entity.Width, create.Entity.Height, create.Rotation, create.Scale));
            Assert.Equal(1, group.UploadsCount);
            var uploads = Kernel.Get<IUploadsRepository>();
            var queued = (await uploads.FindAll(null, 0, 20)).Items.Single();
            // The second group belongs to article 11's first key (111), and the queued entry keeps
            // the group's ids and the turn.
            Assert.Equal((11L, 111L, 90), (queued.ArticleID, queued.ArticleKeyID, queued.Rotation));
            Assert.True(File.Exists(queued.Path));
            Assert.Equal(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Data"), Path.GetDirectoryName(queued.Path));

            await Queue(details, group, source: "Bestehendes Foto wählen");
            Assert.Equal(2, group.UploadsCount);
            // FindAllForArticle counts only the uploads of this article and key, here the two
            // queued so far.
            Assert.Equal(2, (await uploads.FindAllForArticle(group.Article, group.Entity as ArticleKey)).Items.Count);

            await Queue(details, group, source: "Bestehendes Foto wählen");
            var paths = (await uploads.FindAllForArticle(group.Article, group.Entity as ArticleKey)).Items.Select(m => m.Path);
            // Picking an existing photo a third time still leaves three separate files, one for
            // each queued entry.
            Assert.Equal(3, paths.Distinct().Count(File.Exists));
        }

        [Fact]
        public async Task DeletedPhotoLeavesServerAndCache()
        {
            await using var phone = await Phone.Start();
            var details = await Open(11);
            // The first key's group holds exactly one photo.
            var photo = (Photo)details.Photos[1].Single();

            details.DeleteCommand.Execute(photo);
            await Until(() => details.Photos[1].Count == 0 && details.Ready);
            // Articles.Get reads through the cache, so this only passes if the delete also
            // replaced or dropped the cached article.
            Assert.Empty((await Kernel.Get<IUnitOfWork>().Articles.Get(11)).Keys[0].Photos);
        }

        [Fact]
        public async Task PictureDetailsRotateOnServerUnlessExternal()
        {
            await using var phone = await Phone.Start();
            var details = await Open(11);
            details.SelectedCommand.Execute(details.Photos[0].Single());
            var picture = await Visible<PictureDetailViewModel>(m => m.Ready && m.Entity != null);
            // Built like FilesRepository.Url for file 1 at 800 by 800, with mode Content, scale
            // Normal and revision 0.
            Assert.Equal(phone.Url.TrimEnd('/') + "/api/files/1?width=800&height=800&mode=Content&scale=Normal&revision=0", picture.Image);

            picture.RotateCommand.Execute(null);
            // The rotation raises the picture's Revision, which changes the address and so keeps
            // the old image from being shown.
            await Until(() => picture.Ready && picture.Image.EndsWith("revision=1"));
            using (var image = SkiaSharp.SKBitmap.Decode(await phone.Get("api/files/1")))
                Assert.Equal((48, 64), (image.Width, image.Height));

            await Root.Detail.Navigation.PopToRootAsync();
            Menu("Artikel");
            details = await Open(12);
            details.SelectedCommand.Execute(details.Photos[0].Single());
            picture = await Visible<PictureDetailViewModel>(m => m.Ready && m.Entity != null);
            picture.RotateCommand.Execute(null);
            // Article 12's picture is one that cannot be rotated, so rotating only shows a notice
            // and the revision stays 0.
            await Alert("Hinweis", "Dieses Bild kann nicht rotiert werden");
            Assert.Equal(0, picture.Entity.Revision);
        }

        [Fact]
        public async Task QueueListShowsOpensAndDeletesEntries()
        {
            await using var phone = await Phone.Start();
            Menu("Hochladen");
            var uploads = await Visible<UploadsIndexViewModel>(m => m.Ready);
            // An empty queue shows this header, and one with entries shows none.
            Assert.Equal("Es stehen keine Bilder zum Hochladen zur Verfügung", uploads.Header);
            uploads.ArticlesCommand.Execute(null);
            await Visible<HomeIndexViewModel>(m => m.Ready);

            phone.Gallery(64, 48);
            await Queue(await Open(11), (await Visible<ArticleDetailViewModel>()).Photos[0]);
            Menu("Hochladen");
            uploads = await Visible<UploadsIndexViewModel>(m => m.Ready);
            var entry = uploads.Items.Single();
            Assert.Null(uploads.Header);
            uploads.SelectedCommand.Execute(entry);
            await Visible<UploadsDetailViewModel>(m => m.Ready && m.Entity != null);
            Assert.Equal("Acer platanoides", Top.Title);
            await Top.Navigation.PopAsync();

            entry = (await Visible<UploadsIndexViewModel>(m => m.Ready)).Items.Single();
            uploads.DeleteCommand.Execute(entry);
            await Until(() => uploads.Items.Count == 0);
            // Deleting an entry removes its image file as well as its record.
            Assert.False(File.Exists(entry.Path));
            Assert.Equal(0, await Kernel.Get<IUploadsRepository>().Count());
        }

        [Fact]
        public async Task QueueEntryTurnsInQuarters()
        {
            await using var phone = await Phone.Start();
            phone.Gallery(64, 48);
            await Queue(await Open(11), (await Visible<ArticleDetailViewModel>()).Photos[0]);
            Menu("Hochladen");
            var uploads = await Visible<UploadsIndexViewModel>(m => m.Ready);
            uploads.SelectedCommand.Execute(uploads.Items.Single());
            var entry = await Visible<UploadsDetailViewModel>(m => m.Ready && m.Entity != null);

            // Each step turns a quarter more and wraps from 270 back to 0. Scale is 64/48 on odd
            // quarter turns and 1 on even ones, and the stored entry follows every step.
            foreach (var (rotation, scale) in new[] { (90, 64 / 48d), (180, 1d), (270, 64 / 48d), (0, 1d) })
            {
                entry.RotateCommand.Execute(null);
                await Until(() => entry.Rotation == rotation);
                Assert.Equal(scale, entry.Scale);
                Assert.Equal(rotation, (await Kernel.Get<IUploadsRepository>().Get(entry.Entity.Id)).Rotation);
            }
        }

        [Fact]
        public async Task GroupUploadSendsItsTurnedPhotosOnly()
        {
            await using var phone = await Phone.Start();
            phone.Gallery(64, 48);
            var details = await Open(11);
            await Queue(details, details.Photos[0], turns: 1);
            await Queue(details, details.Photos[1]);
            var group = details.Photos[0];

            // The answers are arranged before the upload: "Ja" confirms it, "OK" closes the
            // notice.
            Tap("Ja", "OK");
            details.UploadsCommand.Execute(group);
            // Opening the uploads from the first group lists only that group's entry, not the one
            // queued for the second group.
            var uploads = await Visible<UploadsIndexViewModel>(m => m.Ready && m.Items.Count == 1);
            uploads.UploadCommand.Execute(null);
            await Alert("Fertig", "Bilder wurden erfolgreich hochgeladen");
            Assert.Equal(0, group.UploadsCount);

            // The uploaded photo joins the article's own group, which grows to two. The second
            // group's upload stays queued.
            details = await Visible<ArticleDetailViewModel>(m => m.Ready && m.Photos.Count == 3 && m.Photos[0].Count == 2);
            Assert.Equal(new[] { 0, 1, 0 }, details.Photos.Select(m => m.UploadsCount));
            var uploaded = ((Photo)details.Photos[0].Last()).Picture;
            Assert.Equal("test.jpg", uploaded.Name);
            using var image = SkiaSharp.SKBitmap.Decode(await phone.Get((await Kernel.Get<IUnitOfWork>().Pictures.Get(uploaded.ID)).Url.Split("/", 4)[3]));
            Assert.Equal((48, 64), (image.Width, image.Height));
        }

        [Fact]
        public async Task CurrenciesListFromServer()
        {
            await using var phone = await Phone.Start();
            Menu("Währungen");
            var currencies = await Visible<CRUDListViewModel<Currency>>(m => m.Items.Count == 3);
            // The currencies come back in the server's order.
            Assert.Equal(new[] { "EUR", "CHF", "USD" }, currencies.Items.Select(m => m.NameShort));
        }

        [Fact]
        public async Task MenuSwapsPagesCountsClearsShowsPrivacyAndSignsOut()
        {
            await using var phone = await Phone.Start();
            foreach (var title in new[] { "Währungen", "Hochladen", "Über uns", "Artikel" })
            {
                Menu(title);
                await Until(() => Top.Title == title);
            }
            phone.Gallery(64, 48);
            await Queue(await Open(11), (await Visible<ArticleDetailViewModel>()).Photos[0]);
            Root.IsPresented = true;
            var menu = (MainMenuViewModel)Root.Master.BindingContext;
            // The menu entry for uploads counts the queued entries, here the one just queued.
            await Until(() => menu.Items.Single(m => m.Title == "Hochladen").Count == 1);

            Menu("Cache löschen");
            await Alert("Meldung", "Cache wurde gelöscht");
            // The key is the one Repository.read forms for Articles.Get(11), so clearing the cache
            // must have removed it.
            Assert.False(Kernel.Get<IContext>().TryGet<Article>("api/articles/{id},id=11", out _));

            Menu("Datenschutz");
            var privacy = await Visible<PrivacyViewModel>();
            Assert.Contains("<h1>Datenschutz</h1>", privacy.Html);

            Menu("Abmelden");
            await Visible<AccountLoginViewModel>();
            Assert.Null(new SettingsService().Token);
            // Signing out clears the token both in settings and in the unit of work.
            Assert.Null(Kernel.Get<IUnitOfWork>().Token);
            await phone.SignIn();
            Assert.Equal("Artikel", Top.Title);
        }

        [Fact]
        public async Task AboutOpensTheVendorsAddress()
        {
            await using var phone = await Phone.Start(signIn: false);
            (await Visible<AccountLoginViewModel>()).AboutCommand.Execute(null);
            var about = await Visible<AboutViewModel>();
            Assert.Equal("Über uns", Top.Title);
            about.OpenWebCommand.Execute(null);
            // Opening the vendor's site is recorded by the Android platform services instead of
            // launching a browser.
            Assert.Contains(new System.Uri("https://www.vendor.example"), AndroidPlatformServices.OpenedUris);
        }

        [Fact]
        public async Task BrowserShowsLinksAndEmbeddedResources()
        {
            // LinkRegister is static, so it is put back in the finally block to keep other tests
            // from seeing it.
            AccountController.LinkRegister = "https://example.org/registrierung";
            try
            {
                await using var phone = await Phone.Start(signIn: false);
                var login = await Visible<AccountLoginViewModel>();
                Assert.Null(login.PasswordForgottenCommand);
                login.RegisterCommand.Execute(null);
                var browser = await Visible<BrowserBrowseViewModel>();
                // The registration page opens the configured address under its own title.
                Assert.Equal(("Registrierung", "https://example.org/registrierung"), (Top.Title, browser.Source));

                var embedded = BaseController.GetPage<BrowserController>(m => m.Embedded(typeof(App), "Home.Index.xaml", "Artikel"));
                // The embedded page shows the text of a resource from the assembly of the type
                // given, here a page's XAML.
                Assert.Contains("DownloadCommand", ((BrowserBrowseViewModel)embedded.BindingContext).Html);
            }
            finally
            {
                AccountController.LinkRegister = null;
            }
        }

        [Fact]
        public async Task ComingSoonPage()
        {
            await using var phone = await Phone.Start(signIn: false);
            var page = BaseController.GetPage<HomeController>(m => m.ComingSoon());
            // The page is built from the controller action without going through the menu.
            Assert.IsType<Views.Home.ComingSoon>(page);
            Assert.Equal("Kommt bald", page.Title);
        }
    }
}
