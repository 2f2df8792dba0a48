// Stands in for Android (Mono.Android): activities, assets and display metrics of the device.
using System;
using System.IO;

namespace Android.OS
{
    /// <summary>
    /// The saved state handed to an activity; a first start has none.
    /// </summary>
    public class Bundle
    {
    }
}

namespace Android.Util
{
    public class DisplayMetrics
    {
        public float Xdpi { get; set; } = 320;
        public float Ydpi { get; set; } = 320;
    }
}

namespace Android.Content.Res
{
    /// <summary>
    /// The app's assets: the Assets folder beside the app's assembly.
    /// </summary>
    public class AssetManager
    {
        public Stream Open(string fileName)
        {
            return File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Assets", fileName));
        }
    }

    public class Resources
    {
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();
    }
}

namespace Android.Content
{
    public class Context
    {
        public Res.AssetManager Assets { get; } = new Res.AssetManager();
        public Res.Resources Resources { get; } = new Res.Resources();
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
    }

    public class Activity : Android.Content.Context
    {
        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState)
        {
        }

        /// <summary>
        /// Starts the activity as Android does: the app's folders exist, then OnCreate runs.
        /// </summary>
        public static T Start<T>() where T : Activity, new()
        {
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.DoNotVerify));
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify));
            var activity = new T();
            activity.OnCreate(null);
            return activity;
        }
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>
        /// An app built whole has final resource ids, so there is nothing to update.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}
