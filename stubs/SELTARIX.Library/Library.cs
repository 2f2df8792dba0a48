// Stands in for the maker's SELTARIX.Library: signals, progress, files, connectivity and texts.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;

namespace SELTARIX.Library
{
    /// <summary>
    /// A one-way flag, set once to ask a running job to stop.
    /// </summary>
    public class Signal
    {
        public bool IsSet { get; private set; }

        public void Set()
        {
            IsSet = true;
        }
    }

    /// <summary>
    /// Progress of several named parts; Percent is their mean, 0 to 100.
    /// </summary>
    public class CombinedProgress
    {
        private readonly Dictionary<string, double> parts = new Dictionary<string, double>();

        public void BeginProgress(string name)
        {
            parts[name] = 0;
        }

        public void Progress(string name, double percent)
        {
            parts[name] = percent;
        }

        public double Percent => parts.Count == 0 ? 0 : parts.Values.Average();
    }

    public static class Files
    {
        private static readonly Dictionary<string, string> mimeTypes = new Dictionary<string, string>
        {
            { ".jpg", "image/jpeg" }, { ".jpeg", "image/jpeg" }, { ".png", "image/png" },
            { ".gif", "image/gif" }, { ".bmp", "image/bmp" }, { ".webp", "image/webp" },
        };

        public static string GetMimeType(FileInfo file)
        {
            return mimeTypes.TryGetValue(file.Extension.ToLowerInvariant(), out var mimeType) ? mimeType : "application/octet-stream";
        }
    }
}

namespace SELTARIX.Library.Services
{
    public interface IConnectivityService
    {
        bool IsConnected { get; }
        /// <summary>
        /// The link is Wi-Fi or Ethernet, not mobile data.
        /// </summary>
        bool Wifi { get; }
    }

    /// <summary>
    /// Reads the device's network interfaces on each call.
    /// </summary>
    public class ConnectivityService : IConnectivityService
    {
        private static IEnumerable<NetworkInterface> links() => NetworkInterface.GetAllNetworkInterfaces()
            .Where(m => m.OperationalStatus == OperationalStatus.Up && m.NetworkInterfaceType != NetworkInterfaceType.Loopback && m.NetworkInterfaceType != NetworkInterfaceType.Tunnel);

        public bool IsConnected => links().Any();

        public bool Wifi => links().Any(m => m.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 || m.NetworkInterfaceType == NetworkInterfaceType.Ethernet);
    }
}

namespace SELTARIX.Locale
{
    public static class Texts
    {
        /// <summary>
        /// Translates a text; the app's texts are German and so is the only locale.
        /// </summary>
        public static string _(string text)
        {
            return text;
        }
    }
}
