/*
 * Android photo helpers that work on file paths: rotate an image a quarter turn in place, read its
 * pixel size, copy it into app data under a free name, and delete it.
 */
using System.IO;
using Android.Graphics;
using TELSALIA.PflanzenCMS.Fotos.Services;
using Environment = System.Environment;
using Path = System.IO.Path;

namespace GS_PflanzenCMS.Fotos.Droid.Services {
    public class MediaService : IMediaService {

        private static Bitmap RotateImage(string filePath, int rotation) {
            var bmp = BitmapFactory.DecodeFile(filePath);
            var matrix = new Matrix();
            matrix.PostRotate(rotation);
            // For 90 degrees the new bitmap has width and height swapped; once it exists the
            // source bitmap is no longer needed, so it is recycled to free its pixel memory.
            var rotated = Bitmap.CreateBitmap(bmp, 0, 0, bmp.Width, bmp.Height, matrix, true);
            bmp.Recycle();
            return rotated;
        }

        public async void Rotate(string filename) {
            var bmp = RotateImage(filename, 90);
            var quality = 90;
            // The image is decoded before this open because FileMode.Create truncates the file,
            // which would leave nothing to decode.
            using (var stream = File.Open(filename, FileMode.Create)) {
                await bmp.CompressAsync(Bitmap.CompressFormat.Png, quality, stream);
            }
            bmp.Recycle();
        }

        public int[] GetSize(string filePath) {
            using (var bmp = BitmapFactory.DecodeFile(filePath)) {
                return new[] { bmp.Width, bmp.Height };
            }
        }

        /// <summary>
        /// A file of that name already in app data is kept: the copy gets _1, _2, ... appended.
        /// </summary>
        public string CopyLocal(string filename) {
            //copy to local, else the link for Xamarin.Forms.Image wouldn't work
            var destination = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Path.GetFileName(filename));
            for (var i = 1; File.Exists(destination); i++)
                destination = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), $"{Path.GetFileNameWithoutExtension(filename)}_{i}{Path.GetExtension(filename)}");
            File.Copy(filename, destination);
            return destination;
        }

        public void Delete(string filename) => File.Delete(filename);

    }
}
