using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Android.App;
using GS_PflanzenCMS.Fotos.Droid;
using Microsoft.AspNetCore.Builder;
using SkiaSharp;
using TELSALIA.Library.Interfaces;
using TELSALIA.PflanzenCMS.Fotos.Controllers;
using TELSALIA.PflanzenCMS.Fotos.Services;
using TELSALIA.PflanzenCMS.Fotos.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TELSALIA.PflanzenCMS.Fotos.Tests
{
    /// <summary>
    /// The app started from MainActivity on a fresh HOME, with its own CMS server on 127.0.0.1.
    /// </summary>
    public sealed class Phone : IAsyncDisposable
    {
        private WebApplication server;

        public string Url { get; private set; }
        public string Home { get; } = Directory.CreateTempSubdirectory("phone").FullName;

        public static async Task<Phone> Start(bool signIn = true)
        {
            var phone = new Phone();
            Environment.SetEnvironmentVariable("HOME", phone.Home);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
            phone.server = CmsServer.Server.Build(new[] { "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning" });
            await phone.server.StartAsync();
            phone.Url = phone.server.Urls.First();
            lock (Dialogs.Shown)
                Dialogs.Shown.Clear();
            Dialogs.Responder = m => m.Cancel;
            HomeController.firstPage = true;
            Activity.Start<MainActivity>();
            if (signIn)
                await phone.SignIn();
            return phone;
        }

        public async Task SignIn()
        {
            await SignIn(await Visible<AccountLoginViewModel>(), Url, "demo", "demo");
            await Visible<HomeIndexViewModel>(m => m.Ready);
        }

        /// <summary>
        /// Fills in the login form and taps sign-in, then waits until the form is ready again.
        /// </summary>
        public static async Task SignIn(AccountLoginViewModel login, string endpoint, string user, string password)
        {
            login.Endpoint = endpoint;
            login.Username = user;
            login.Password = password;
            login.LoginCommand.Execute(null);
            await Until(() => login.Ready);
        }

        public Task StopServer() => server.StopAsync();

        public async ValueTask DisposeAsync()
        {
            await server.DisposeAsync();
            Directory.Delete(Home, true);
        }

        public static IKernel Kernel => ((IApp)Application.Current).Kernel;
        public static MasterDetailPage Root => (MasterDetailPage)Application.Current.MainPage;
        public static Page Top => FormsAppCompatActivity.VisiblePages.Last();

        /// <summary>
        /// Taps a menu entry, as the user does.
        /// </summary>
        public static void Menu(string title)
        {
            ((MainMenuViewModel)Root.Master.BindingContext).Items.Single(m => m.Title == title).Command.Execute(null);
        }

        public static async Task Until(Func<bool> condition)
        {
            for (var i = 0; i < 300; i++)
            {
                if (condition())
                    return;
                await Task.Delay(50);
            }
            throw new TimeoutException("Not seen: " + string.Join(", ", FormsAppCompatActivity.VisiblePages.Select(m => m.Title)) + " / " + string.Join(", ", Shown()));
        }

        /// <summary>
        /// The view model of the page on top, once it is of that type and satisfies the condition.
        /// </summary>
        public static async Task<T> Visible<T>(Func<T, bool> condition = null) where T : class
        {
            await Until(() => Top.BindingContext is T model && (condition == null || condition(model)));
            return (T)Top.BindingContext;
        }

        public static Dialog[] Shown()
        {
            lock (Dialogs.Shown)
                return Dialogs.Shown.ToArray();
        }

        public static Task Alert(string title, string message) => Until(() => Shown().Any(m => m.Title == title && (message == null || m.Message == message)));

        /// <summary>
        /// The user taps the button of that text wherever a dialog shows it, and cancel elsewhere.
        /// </summary>
        public static void Tap(params string[] buttons)
        {
            Dialogs.Responder = m => m.Buttons.FirstOrDefault(buttons.Contains) ?? m.Cancel;
        }

        /// <summary>
        /// Puts an image of that size into the user's Pictures folder, the gallery.
        /// </summary>
        public void Gallery(int width, int height)
        {
            Directory.CreateDirectory(Path.Combine(Home, "Pictures"));
            using var bitmap = new SKBitmap(width, height);
            bitmap.Erase(SKColors.OliveDrab);
            File.WriteAllBytes(Path.Combine(Home, "Pictures", "garden.png"), bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray());
        }

        /// <summary>
        /// Reads from the server as the signed-in user.
        /// </summary>
        public async Task<byte[]> Get(string path)
        {
            using var client = new HttpClient();
            client.DefaultRequestHeaders.Add("Token", new SettingsService().Token);
            return await client.GetByteArrayAsync(Url.TrimEnd('/') + "/" + path);
        }

        /// <summary>
        /// Opens the article from the list on Home.
        /// </summary>
        public static async Task<ArticleDetailViewModel> Open(long id)
        {
            var home = await Visible<HomeIndexViewModel>(m => m.Ready);
            home.SelectedCommand.Execute(home.Items.Single(m => m.ID == id));
            return await Visible<ArticleDetailViewModel>(m => m.Ready && m.Entity?.ArticleID == id);
        }

        /// <summary>
        /// Takes a new photo (or, by the sheet's other answer, picks one) for the group and saves it into the queue.
        /// </summary>
        public static async Task<UploadsCreateViewModel> Queue(ArticleDetailViewModel details, ArticlePhotosGroup group, int turns = 0, string source = "Neues Foto aufnehmen")
        {
            Tap(source);
            details.CreateCommand.Execute(group);
            var create = await Visible<UploadsCreateViewModel>(m => m.Ready);
            for (var i = 0; i < turns; i++)
                create.RotateCommand.Execute(null);
            create.SaveCommand.Execute(null);
            await Visible<ArticleDetailViewModel>(m => m.Ready);
            return create;
        }
    }
}
