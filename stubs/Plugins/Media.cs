// Stands in for Xam.Plugin.Media: the camera and the gallery. The gallery is the user's Pictures
// folder; taking a photo copies its newest image, as a camera would deliver a new one.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize
    {
        Small,
        Medium,
        Large,
        Full,
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
    }

    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
        public PhotoSize PhotoSize { get; set; }
    }

    public class MediaFile
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }

    public interface IMedia
    {
        Task<bool> Initialize();
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        bool IsPickPhotoSupported { get; }
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new Media();
    }

    internal class Media : IMedia
    {
        private static readonly string[] extensions = { ".jpg", ".jpeg", ".png" };

        private static string gallery => Environment.GetFolderPath(Environment.SpecialFolder.MyPictures, Environment.SpecialFolderOption.DoNotVerify);

        private static string newest()
        {
            return !Directory.Exists(gallery) ? null : new DirectoryInfo(gallery).GetFiles()
                .Where(m => extensions.Contains(m.Extension.ToLowerInvariant()))
                .OrderByDescending(m => m.LastWriteTimeUtc).FirstOrDefault()?.FullName;
        }

        public Task<bool> Initialize() => Task.FromResult(true);

        /// <summary>
        /// These three are fixed at true here, whatever the machine has, where the plugin reports
        /// what the device offers.
        /// </summary>
        public bool IsCameraAvailable => true;
        public bool IsTakePhotoSupported => true;
        public bool IsPickPhotoSupported => true;

        /// <summary>
        /// Null, as for a cancel, when the gallery holds no image.
        /// </summary>
        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
        {
            // The newest gallery image is returned without asking the user, and the options,
            // PhotoSize included, are ignored, where the plugin shows a picker and shrinks the
            // photo by PhotoSize.
            var path = newest();
            return Task.FromResult(path == null ? null : new MediaFile(path));
        }

        /// <summary>
        /// Stores the photo as app data/Directory/Name; an existing name gets _1, _2, ... appended.
        /// </summary>
        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            var source = newest();
            if (source == null)
                return Task.FromResult<MediaFile>(null);

            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), options.Directory ?? "");
            Directory.CreateDirectory(folder);
            var name = Path.GetFileNameWithoutExtension(options.Name);
            var extension = Path.GetExtension(options.Name);
            // The PhotoSize option is not applied, so the copy keeps the size of the source image.
            var path = Path.Combine(folder, options.Name);
            for (var i = 1; File.Exists(path); i++)
                path = Path.Combine(folder, $"{name}_{i}{extension}");
            File.Copy(source, path);
            return Task.FromResult(new MediaFile(path));
        }
    }
}
