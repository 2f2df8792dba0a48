// Stands in for the Xamarin.Forms Android platform: without a renderer it keeps the app's pages
// live as the platform does, and shows alerts and action sheets to a replaceable responder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static Android.Content.Context Context { get; private set; }

        /// <summary>
        /// Xamarin.Forms' own Init also registers the Android renderers; this one only keeps the
        /// context and sets the device services, the idiom and the system resources provider.
        /// </summary>
        public static void Init(Android.Content.Context activity, Android.OS.Bundle bundle)
        {
            Context = activity;
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo(activity.Resources.DisplayMetrics.Xdpi / 160);
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// An alert or action sheet as the user sees it.
    /// </summary>
    public class Dialog
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string[] Buttons { get; set; }
        public string Cancel { get; set; }
        public string Answer { get; set; }

        public override string ToString() => $"{Title}: {Message} [{string.Join(" | ", Buttons)}]";
    }

    public static class Dialogs
    {
        public static List<Dialog> Shown { get; } = new List<Dialog>();

        /// <summary>
        /// The user's finger: gives the text of the button tapped. It taps cancel unless replaced.
        /// </summary>
        public static Func<Dialog, string> Responder { get; set; } = m => m.Cancel;

        internal static string Show(Dialog dialog)
        {
            lock (Shown)
                Shown.Add(dialog);
            dialog.Answer = Responder(dialog);
            return dialog.Answer;
        }
    }

    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        private static readonly List<Page> visible = new List<Page>();
        private static FormsAppCompatActivity current = null;

        /// <summary>
        /// The pages on screen: the menu and the detail's current page.
        /// </summary>
        public static IReadOnlyList<Page> VisiblePages
        {
            get { lock (visible) return visible.ToList(); }
        }

        protected void LoadApplication(Application application)
        {
            // A new main activity replaces the one before, which shows no more dialogs.
            if (current != null)
            {
                MessagingCenter.Unsubscribe<Page, AlertArguments>(current, "Xamarin.SendAlert");
                MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(current, "Xamarin.ShowActionSheet");
            }
            current = this;
            // Android waits for the user's tap, but here the Responder answers at once. The
            // alert's task therefore completes before DisplayAlert returns, and by default the
            // Responder taps Cancel, giving false.
            MessagingCenter.Subscribe<Page, AlertArguments>(this, "Xamarin.SendAlert", (page, args) =>
                args.SetResult(Dialogs.Show(new Dialog { Title = args.Title, Message = args.Message, Buttons = new[] { args.Accept, args.Cancel }.Where(m => m != null).ToArray(), Cancel = args.Cancel }) == args.Accept));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, "Xamarin.ShowActionSheet", (page, args) =>
                args.SetResult(Dialogs.Show(new Dialog { Title = args.Title, Buttons = args.Buttons.Concat(new[] { args.Destruction, args.Cancel }).Where(m => m != null).ToArray(), Cancel = args.Cancel })));

            application.DescendantAdded += (sender, e) => show(e.Element as Page);
            foreach (var page in new[] { application.MainPage }.Concat(application.MainPage.Descendants().OfType<Page>()))
                show(page);
            application.SendStart();
            refresh();
        }

        /// <summary>
        /// A shown page is enabled, and its navigation changes what is visible.
        /// </summary>
        private void show(Page page)
        {
            if (page == null || page.IsPlatformEnabled)
                return;
            page.IsPlatformEnabled = true;
            if (page is NavigationPage navigationPage)
            {
                navigationPage.Pushed += (sender, e) => refresh();
                navigationPage.Popped += (sender, e) => refresh();
                navigationPage.PoppedToRoot += (sender, e) => refresh();
            }
            if (page is FlyoutPage flyoutPage)
                flyoutPage.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(FlyoutPage.Detail))
                        refresh();
                };
        }

        private static IEnumerable<Page> visibleIn(Page page)
        {
            switch (page)
            {
                case FlyoutPage flyoutPage: return visibleIn(flyoutPage.Flyout).Concat(visibleIn(flyoutPage.Detail));
                case NavigationPage navigationPage: return visibleIn(navigationPage.CurrentPage);
                default: return new[] { page };
            }
        }

        /// <summary>
        /// Pages that left the screen disappear, pages that came on it appear.
        /// </summary>
        private static void refresh()
        {
            List<Page> gone, come;
            lock (visible)
            {
                var now = visibleIn(Application.Current.MainPage).Where(m => m != null).ToList();
                gone = visible.Except(now).ToList();
                come = now.Except(visible).ToList();
                visible.Clear();
                visible.AddRange(now);
            }
            gone.ForEach(m => m.SendDisappearing());
            come.ForEach(m => m.SendAppearing());
        }
    }

    internal class AndroidDeviceInfo : DeviceInfo
    {
        public AndroidDeviceInfo(double scalingFactor)
        {
            ScalingFactor = scalingFactor;
        }

        public override Size PixelScreenSize => new Size(ScaledScreenSize.Width * ScalingFactor, ScaledScreenSize.Height * ScalingFactor);
        /// <summary>
        /// A fixed 411 by 731 screen, where Android reports the device's own size.
        /// </summary>
        public override Size ScaledScreenSize => new Size(411, 731);
        public override double ScalingFactor { get; }
    }

    internal class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    internal class AndroidTicker : Ticker
    {
        private Timer timer;

        protected override void EnableTimer() => timer = new Timer(m => SendSignals(), null, 0, 16);

        protected override void DisableTimer() => timer?.Dispose();
    }

    /// <summary>
    /// The app's own storage: a folder in its app data.
    /// </summary>
    internal class AppStorage : IIsolatedStorageFile
    {
        private static string path(string name) => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "IsolatedStorage", name);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(AppStorage.path(path)));
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(AppStorage.path(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(AppStorage.path(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(AppStorage.path(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(File.Open(AppStorage.path(path), mode, access));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(File.Open(AppStorage.path(path), mode, access, share));
    }

    public class AndroidPlatformServices : IPlatformServices
    {
        private static readonly HttpClient client = new HttpClient();

        /// <summary>
        /// The addresses the app asked the device to open.
        /// </summary>
        public static List<Uri> OpenedUris { get; } = new List<Uri>();

        /// <summary>
        /// Always false here, while Android says true off its UI thread; BeginInvokeOnMainThread
        /// likewise runs the action on the caller's thread.
        /// </summary>
        public bool IsInvokeRequired => false;
        /// <summary>
        /// Always Light, where Android follows the device's dark theme setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// The calling thread serves as the main thread.
        /// </summary>
        public void BeginInvokeOnMainThread(Action action) => action();

        public Ticker CreateTicker() => new AndroidTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(m => m.ToString("x2")));
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: case NamedSize.Caption: return 12;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: case NamedSize.Body: return 16;
                default: return 14;
            }
        }

        /// <summary>
        /// Every name gives Color.Default here, where Android maps names to system colours.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>
        /// Ignores the cancellation token, which Xamarin.Forms passes on to the download.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => client.GetStreamAsync(uri);

        public IIsolatedStorageFile GetUserStoreForApplication() => new AppStorage();

        /// <summary>
        /// Only records the address, where Android starts an activity to view it.
        /// </summary>
        public void OpenUriAction(Uri uri)
        {
            lock (OpenedUris)
                OpenedUris.Add(uri);
        }

        /// <summary>
        /// The callback runs on a thread-pool timer rather than on Android's main thread.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(m =>
            {
                if (!callback())
                    timer.Dispose();
            }, null, interval, interval);
        }

        public void QuitApplication() => Environment.Exit(0);

        /// <summary>
        /// Every view measures zero here, where Android measures its native control.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);
    }
}
