/*
 * Android's launcher starts this activity, which initializes Xamarin.Forms and then loads the
 * shared App. It hands the App the screen's horizontal and vertical dpi, truncated to integers,
 * and the platform module.
 */
using Android.App;
using Android.OS;
using GS_PflanzenCMS.Fotos.Droid.Modules;
using TELSALIA.PflanzenCMS.Fotos;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace GS_PflanzenCMS.Fotos.Droid {
    [Activity(MainLauncher = true)]
    public class MainActivity : FormsAppCompatActivity {
        protected override void OnCreate(Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);

            Forms.Init(this, savedInstanceState);
            LoadApplication(new App((int)Resources.DisplayMetrics.Xdpi, (int)Resources.DisplayMetrics.Ydpi, new PlatformModule()));
        }
    }
}
