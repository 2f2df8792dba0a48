/*
 * Each test starts a Phone (fresh HOME, a local CMS server, the app launched and usually signed
 * in), drives the app through view model commands and menu taps, then waits for pages and dialogs
 * before reading state back through kernel services, settings and the local cache. The answer to
 * every dialog comes from Tap, which Phone.Start resets to cancel, so each test sets it before the
 * step that raises the dialog.
 */
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Ninject;
using SELTARIX.Library.Services;
using TELSALIA.Core.Forms.Controls;
using TELSALIA.Data.CMS.Models;
using TELSALIA.PflanzenCMS.Fotos.Interfaces;
using TELSALIA.PflanzenCMS.Fotos.Services;
using TELSALIA.PflanzenCMS.Fotos.ViewModels;
using Xamarin.Forms;
using Xunit;
using static TELSALIA.PflanzenCMS.Fotos.Tests.Phone;
using IContext = TELSALIA.Data.CMS.Interfaces.IContext;

namespace TELSALIA.PflanzenCMS.Fotos.Tests
{
    /// <summary>
    /// The rules, branches and error paths that the jobs rest on.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Reports neither a connection nor Wifi, so every server action takes its offline branch.
        /// </summary>
        private class Offline : IConnectivityService
        {
            public bool IsConnected => false;
            public bool Wifi => false;
        }

        /// <summary>
        /// Counted by exact text, once for each refused action.
        /// </summary>
        private const string notConnected = "Sie sind aktuell nicht mit dem Internet verbunden.";

        [Fact]
        public async Task SignInRefusesEmptyFieldsWrongPasswordAndUnreachableEndpoint()
        {
            await using var phone = await Phone.Start(signIn: false);
            var login = await Visible<AccountLoginViewModel>();

            await SignIn(login, "", "", "");
            await Alert("Anmelden", "Bitte geben Sie eine URL ein!");
            await SignIn(login, phone.Url, " ", "");
            await Alert("Anmelden", "Bitte geben Sie ein Passwort ein!");
            await SignIn(login, phone.Url, "demo", "falsch");
            await Alert("Fehler", "Benutzername oder Passwort falsch");
            await SignIn(login, "http://127.0.0.1:1", "demo", "demo");
            // Alert would already match the first "Fehler", so the unreachable port is proven by a
            // second one.
            await Until(() => Shown().Count(m => m.Title == "Fehler") == 2);

            Assert.Same(login, Top.BindingContext);
            // After the failures no token is stored, yet the last endpoint tried is kept.
            Assert.Null(new SettingsService().Token);
            Assert.Equal("http://127.0.0.1:1", new SettingsService().EndPoint);
        }

        [Fact]
        public void FilteredMatchesTermInValueEanOrInfo()
        {
            var model = new ArticleDetailViewModel();
            // Info is null so a missing field is shown not to break matching.
            var key = new ArticleKey { Value = "150-175 cm", EAN = "4006381333931", Info = null };
            // No term matches everything; "CM" matches "cm" in Value regardless of case, and
            // "3339" matches inside the EAN.
            Assert.True(model.Filtered(null, key));
            Assert.True(model.Filtered("CM", key));
            Assert.True(model.Filtered("3339", key));
            Assert.False(model.Filtered("Hochstamm", key));
            Assert.True(model.Filtered("hoch", new ArticleKey { Info = "XHOCHY" }));
        }

        [Fact]
        public async Task OfflineRefusesServerWork()
        {
            await using var phone = await Phone.Start();
            // The kernel sits in a private field, reached by reflection; the rebinding comes after
            // sign-in, which therefore ran online.
            var kernel = (IKernel)typeof(App.NinjectKernel).GetField("kernel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Phone.Kernel);
            kernel.Rebind<IConnectivityService>().ToConstant(new Offline());
            var details = await Open(11);

            // Six refused actions: delete, select, clear cache, download, upload and sign-in.
            details.DeleteCommand.Execute(details.Photos[0].Single());
            details.SelectedCommand.Execute(details.Photos[0].Single());
            Menu("Cache löschen");
            Menu("Artikel");
            (await Visible<HomeIndexViewModel>(m => m.Ready)).DownloadCommand.Execute(null);
            Menu("Hochladen");
            (await Visible<UploadsIndexViewModel>(m => m.Ready)).UploadCommand.Execute(null);
            Menu("Abmelden");
            (await Visible<AccountLoginViewModel>()).LoginCommand.Execute(null);

            await Until(() => Shown().Count(m => m.Message == notConnected) == 6);
            // The delete was refused, so article 11 still has its one photo.
            Assert.Single((await Kernel.Get<IUnitOfWork>().Articles.Get(11)).Photos);
        }

        [Fact]
        public async Task DownloadFetchesOnlyArticlesWhoseRowVersionChanged()
        {
            await using var phone = await Phone.Start();
            var home = await Visible<HomeIndexViewModel>(m => m.Ready);
            var context = Kernel.Get<IContext>();
            Tap("Ja");
            home.DownloadCommand.Execute(null);
            await Until(() => !Top.IsBusy);
            // A first full download puts article 16 into the cache under this key.
            Assert.True(context.TryGet<Article>("api/articles/{id},id=16", out _));

            // Article 11 gets RowVersion 0 and 12 gets RowVersion 1; only 11 is expected to be
            // fetched again, so 12 keeps "alt".
            context.Set("api/articles/{id},id=11", new Article { ArticleID = 11, Name = "alt", RowVersion = 0 });
            context.Set("api/articles/{id},id=12", new Article { ArticleID = 12, Name = "alt", RowVersion = 1 });
            home.DownloadCommand.Execute(null);
            await Until(() => !Top.IsBusy);
            Assert.Equal("Acer platanoides", (await Kernel.Get<IUnitOfWork>().Articles.Get(11)).Name);
            Assert.Equal("alt", (await Kernel.Get<IUnitOfWork>().Articles.Get(12)).Name);
        }

        /// <summary>
        /// Taps the busy indicator's abort button as soon as it shows.
        /// </summary>
        private static void abortOnStart(Page page)
        {
            // Assumes a ContentPage whose Grid holds exactly one BusyIndicator; otherwise the
            // casts or Single throw.
            var indicator = ((Grid)((ContentPage)page).Content).Children.OfType<BusyIndicator>().Single();
            indicator.PropertyChanged += (sender, e) =>
            {
                // AbortSignal turns non-null once work starts; its single button is clicked at
                // that moment.
                if (e.PropertyName == nameof(BusyIndicator.AbortSignal) && indicator.AbortSignal != null)
                    ((IButtonController)((StackLayout)indicator.Content).Children.OfType<Button>().Single()).SendClicked();
            };
        }

        [Fact]
        public async Task AbortStopsUploadAndDownload()
        {
            await using var phone = await Phone.Start();
            phone.Gallery(64, 48);
            var details = await Open(11);
            // Two photos for the first group, so an upload aborted partway leaves something
            // behind.
            await Queue(details, details.Photos[0]);
            await Queue(details, details.Photos[0]);

            Tap("Ja", "OK");
            Menu("Hochladen");
            var uploads = await Visible<UploadsIndexViewModel>(m => m.Ready);
            abortOnStart(Top);
            uploads.UploadCommand.Execute(null);
            await Alert("Abbruch", "Der Vorgang wurde abgebrochen!");
            // One upload went through before the abort: one left in the queue, and article 11 has
            // its first photo plus the uploaded one.
            Assert.Equal(1, await Kernel.Get<IUploadsRepository>().Count());
            Assert.Equal(2, (await Kernel.Get<IUnitOfWork>().Articles.Get(11)).Photos.Count);

            // With no buttons every dialog is cancelled, so the upload prompt on Home is declined.
            Tap();
            Menu("Artikel");
            var home = await Visible<HomeIndexViewModel>(m => m.Ready);
            Assert.Contains(Shown(), m => m.Message == "Es stehen Bilder zum Hochladen bereit. Jetzt hochladen?");
            Tap("Ja", "OK");
            abortOnStart(Top);
            home.DownloadCommand.Execute(null);
            // The second "Abbruch" comes from the download, stopped before article 16 reached the
            // fresh cache.
            await Until(() => Shown().Count(m => m.Title == "Abbruch") == 2);
            Assert.False(Kernel.Get<IContext>().TryGet<Article>("api/articles/{id},id=16", out _));
        }
    }
}
