/*
 * Shows a single picture. Details builds the view model, loads the picture through the unit of
 * work when the page appears, and offers a rotate command. That command has the unit of work
 * rotate the picture, then refreshes the image and the cached entry.
 */
using Microsoft.AppCenter.Analytics;
using System.Threading.Tasks;
using TELSALIA.Core.Forms.Controllers;
using TELSALIA.PflanzenCMS.Fotos.ViewModels;
using Ninject;
using Xamarin.Forms;

namespace TELSALIA.PflanzenCMS.Fotos.Controllers
{
    public class PicturesController: BaseController
    {
        protected async Task load(PictureDetailViewModel model, long id)
        {
            // The using block ends the update state even when fetching the picture throws.
            using (model.BeginUpdate())
            {
                model.Entity = await Try(() => UnitOfWork.Pictures.Get(id));
                View.Title = model.Entity.Name;
                model.Image = UnitOfWork.Files.Url(model.Entity.FileID, 800, 800, TELSALIA.Data.CMS.PictureDisplayMode.Content, TELSALIA.Data.CMS.ScaleMode.Normal, model.Entity.Revision);   
            }
        }

        protected async Task rotate(PictureDetailViewModel model, long id)
        {
            using (model.BeginUpdate("Drehen.."))
            {
                model.Entity = await UnitOfWork.Pictures.Rotate(id);
                // Uses the file ID and revision of the entity returned by Rotate rather than the
                // one loaded before.
                model.Image = UnitOfWork.Files.Url(model.Entity.FileID, 800, 800, TELSALIA.Data.CMS.PictureDisplayMode.Content, TELSALIA.Data.CMS.ScaleMode.Normal, model.Entity.Revision);
                // Drops the cached result of Pictures.Get(id), so the next load does not return
                // the picture as it was before rotation.
                UnitOfWork.Invalidate(m => m.Pictures.Get(id));
            }
        }

        public Page Details(long id)
        {
            Analytics.TrackEvent("pictures.details", new System.Collections.Generic.Dictionary<string, string> {{"id", id.ToString()}});

            var model = Kernel.Get<PictureDetailViewModel>();

            model.RotateCommand = new Command(async () =>
            {
                // Pictures carrying an external key or an external COR ID get a notice instead and
                // are never passed to Rotate.
                if (model.Entity.External_Key != null || model.Entity.External_COR_ID != null)
                {
                    await DisplayAlert("Hinweis", "Dieses Bild kann nicht rotiert werden", "OK");
                    return;
                }
                await TryOrAbort(() => rotate(model, id));
            });

            model.PrepareUpdate();

            IfAppears(() => load(model, id));

            return Page(model, "Bild");
        }
    }
}
