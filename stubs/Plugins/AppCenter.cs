// Stands in for Microsoft.AppCenter: the app's analytics and crash reports, which are sent nowhere here.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        /// <summary>
        /// The services started, none until Start.
        /// </summary>
        public static Type[] Services { get; private set; } = new Type[0];

        public static void Start(string appSecret, params Type[] services)
        {
            Services = services;
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        /// <summary>
        /// Writes the event to the debug output once the service was started.
        /// </summary>
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            if (AppCenter.Services.Contains(typeof(Analytics)))
                Debug.WriteLine("Event " + name + string.Concat((properties ?? new Dictionary<string, string>()).Select(m => $" {m.Key}={m.Value}")));
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    /// <summary>
    /// Named when AppCenter starts; crashes are not reported here.
    /// </summary>
    public static class Crashes
    {
    }
}
