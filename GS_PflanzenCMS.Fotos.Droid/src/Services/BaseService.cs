/*
 * Reads bundled Android asset files as whole strings through the Forms context, and exposes the
 * asset folder's file URL as a base address.
 */
using System.IO;
using TELSALIA.Core.Forms.Services;
using Xamarin.Forms;

namespace GS_PflanzenCMS.Fotos.Droid.Services {
    public class BaseService : IBaseService {
        public string Url => "file:///android_asset/";

        public string ReadAllTextFromAsset(string filename) {
            using var reader = new StreamReader(Forms.Context.Assets.Open(filename));
            return reader.ReadToEnd();
        }
    }
}
