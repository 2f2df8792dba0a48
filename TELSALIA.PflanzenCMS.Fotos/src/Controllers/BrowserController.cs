/*
 * Creates browser pages, either from a web address or from HTML stored as an embedded resource.
 */
using Microsoft.AppCenter.Analytics;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Xamarin.Essentials;
using Xamarin.Forms;
using TELSALIA.PflanzenCMS.Fotos.ViewModels;

namespace TELSALIA.PflanzenCMS.Fotos.Controllers
{
    public class BrowserController : BaseController
    {
        public Page Browse(Uri uri, string caption)
        {
            Analytics.TrackEvent("Browser Browse");

            var model = Kernel.Get<BrowserBrowseViewModel>();

            // The Uri is stored as a string in Source, and the caption is passed as the page
            // title.
            model.Source = uri.ToString();

            return Page(model, nameof(Browse), caption);
        }
        public Page Embedded(Type t, string key, string caption)
        {
            var assembly = t.GetTypeInfo().Assembly;

            var names = assembly.GetManifestResourceNames();
            // Names are matched by suffix. SingleOrDefault throws if more than one resource name
            // ends with key, and gives null when none does.
            var name = names.SingleOrDefault(m => m.EndsWith(key));

            if (name == null)
                throw new System.IO.FileNotFoundException(key);

            using var stream = assembly.GetManifestResourceStream(name);
            if (stream == null)
                throw new System.IO.FileNotFoundException(key);

            MemoryStream memStream = new MemoryStream();
            stream.CopyTo(memStream);

            var model = Kernel.Get<BrowserBrowseViewModel>();
            // Decodes only the written bytes. The array from GetBuffer can be longer than the
            // data, so Length limits the read.
            model.Html = Encoding.Default.GetString(memStream.GetBuffer(), 0, (int)memStream.Length);

            return Page(model, nameof(Embedded), caption);
        }
    }
}
