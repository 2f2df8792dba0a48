using System.IO;
using TELSALIA.Core.Forms.Services;
using Xamarin.Forms;

namespace GS_PflanzenCMS.Fotos.Droid.Services {
    /// <summary>
    /// Url points at the bundled asset folder, the same place ReadAllTextFromAsset opens files
    /// from.
    /// </summary>
    public class BaseService : IBaseService {
        public string Url => "file:///android_asset/";

        public string ReadAllTextFromAsset(string filename) {
            // Forms.Context must be the MainActivity here, or the cast throws.
            var Context = (MainActivity)Forms.Context;
            using var reader = new StreamReader(Context.Assets.Open(filename));
            return reader.ReadToEnd();
        }
    }
}
