/*
 * Builds the article detail page, which shows an article's photos grouped by the article itself
 * and by each of its keys, and lets the user add, open or delete photos. Details creates the view
 * model, wires its commands and hands load to IfAppears. load fetches the article and sets a
 * LoadItems delegate that the grouped photo list calls with the search term. Adding a photo asks
 * whether to take a new one or pick an existing one, checks the matching permission and passes the
 * file to UploadsController.Create. Delete and open check connectivity first; delete fetches the
 * article again and removes the photo from the collection that holds it.
 */
using Microsoft.AppCenter.Analytics;
using TELSALIA.Data.CMS.Models;
using TELSALIA.PflanzenCMS.Fotos.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using TELSALIA.PflanzenCMS.Fotos.Interfaces;
using TELSALIA.PflanzenCMS.Fotos.Extensions;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;
using SELTARIX.Library.Services;

namespace TELSALIA.PflanzenCMS.Fotos.Controllers
{
    public class ArticlesController : BaseController
    {
        /// <summary>
        /// Fetches the article by id, uses its name as the view title, then loads the grouped photo
        /// list with the current term.
        /// </summary>
        protected async Task load(ArticleDetailViewModel model, long id)
        {
            using (model.BeginUpdate())
            {
                var repo = UnitOfWork.Articles;
                var repoUploads = UnitOfWork.Uploads;

                model.Entity = await repo.Get(id);

                View.Title = model.Entity.Name;

                // pageIndex is ignored. Every matching group is returned as one page starting at
                // 0, and the total equals the number of groups.
                model.Photos.LoadItems = async (search, pageIndex, pageSize) =>
                {
                    var result = new List<ArticlePhotosGroup>();

                    // The article's own group appears only when there is no search. For example,
                    // with search "abc" and two of five keys passing model.Filtered, the result
                    // has two groups and none for the article.
                    if (string.IsNullOrEmpty(search))
                        result.Add(new ArticlePhotosGroup(model.Entity, model.Entity, model.Entity.Photos, model.Entity.Name, model.Entity.Name2, (await repoUploads.FindAllForArticle(model.Entity)).TotalCount));

                    // Each group's count comes from its own upload query, so one load makes one
                    // FindAllForArticle call per group.
                    foreach (var key in model.Entity.Keys.Where(m => model.Filtered(search, m)))
                        result.Add(new ArticlePhotosGroup(model.Entity, key, key.Photos, key.Info, key.Value, (await repoUploads.FindAllForArticle(model.Entity, key)).TotalCount));

                    return new Library.Classes.Paginated<ArticlePhotosGroup>(0, pageSize, result, result.Count);
                };

                await model.Photos.Load(model.Term);

            }
        }
        /// <summary>
        /// Removes the photo from the freshly loaded article or key, saves only the changed
        /// collections, then removes it from its shown group.
        /// </summary>
        protected async Task delete(ArticleDetailViewModel model, long id, Photo photo)
        {
            using (model.BeginUpdate("Löschen"))
            {
                var repo = UnitOfWork.Articles;

                // Single throws if the photo is in no shown group or in more than one.
                var group = model.Photos.Single(m => m.Contains(photo));

                var entity = await repo.Get(id);

                // The group's Entity tells which collection holds the photo: the article's own
                // photos or one of its keys.
                if (group.Entity is Article)
                {
                    entity.Photos.Remove(entity.Photos.Single(m => m.PhotoID == photo.PhotoID));
                    await repo.Update(entity, new string[] { "Photos", "Photos.*" });
                }
                else
                {
                    // The key is located by PhotoID inside the fetched entity, not taken from the
                    // group. Single throws if no key, or more than one key, holds the photo.
                    var key = entity.Keys.Single(m => m.Photos.Any(mm => mm.PhotoID == photo.PhotoID));

                    key.Photos.Remove(key.Photos.Single(m => m.PhotoID == photo.PhotoID));

                    await repo.Update(entity, new string[] { "Keys", "Keys.Photos", "Keys.Photos.*" });
                }
                // The photo leaves the shown list only after the update, so a failing update
                // leaves the list unchanged.
                group.Remove(photo);

                // The key is built from the id; for example, id 42 gives
                // "api/articles/{id},id=42".
                Kernel.Get<TELSALIA.Data.CMS.Interfaces.IContext>().Invalidate("api/articles/{id},id=" + id);
            }
        }

        /// <summary>
        /// search becomes the model's term, which load passes to the photo list.
        /// </summary>
        public Page Details(long id, MasterDetailPage masterDetailPage, string search = null)
        {
            Analytics.TrackEvent("articles.details", new Dictionary<string, string> { { "id", id.ToString() } });

            var model = Kernel.Get<ArticleDetailViewModel>();
            var connectivityService = Kernel.Get<IConnectivityService>();

            model.Term = search;

            model.UploadsCommand = new Command(async (item) => await Navigation.NavigateTo((UploadsController m) => m.Index(masterDetailPage, item as ArticlePhotosGroup)));
            model.CreateCommand = new Command(async (item) =>
            {
                // chosen is the index of the picked option. 0 takes a new photo, 1 picks an
                // existing one, and any other value does nothing.
                var chosen = await DisplayActionSheetChosen("Frage", "Abbrechen", new string[] { "Neues Foto aufnehmen", "Bestehendes Foto wählen" });
                switch (chosen)
                {
                    case 0:
                        await CrossMedia.Current.Initialize();

                        if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                        {
                            await DisplayAlert("No Camera", ":( No camera available.", "OK");
                            return;
                        }

                        // Permission is requested only when it is not already granted. If it is
                        // still not granted, this case ends without a message.
                        var cameraStatus = await Permissions.CheckStatusAsync<Permissions.Camera>();
                        if (cameraStatus != PermissionStatus.Granted)
                            cameraStatus = await Permissions.RequestAsync<Permissions.Camera>();

                        if (cameraStatus == PermissionStatus.Granted)
                        {
                            var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions { Directory = "Sample", Name = "test.jpg", PhotoSize = PhotoSize.Full });
                            // A null file means no photo came back, so no upload page opens.
                            if (file == null)
                                return;

                            await Navigation.NavigateTo((UploadsController m) => m.Create(item as ArticlePhotosGroup, file));
                        }
                        break;
                    case 1:
                        await CrossMedia.Current.Initialize();

                        if (!CrossMedia.Current.IsPickPhotoSupported)
                        {
                            await DisplayAlert("No Camera", ":( No camera available.", "OK");
                            return;
                        }

                        // Same permission flow as the camera case, using the storage read
                        // permission.
                        var storageStatus = await Permissions.CheckStatusAsync<Permissions.StorageRead>();
                        if (storageStatus != PermissionStatus.Granted)
                            storageStatus = await Permissions.RequestAsync<Permissions.StorageRead>();

                        if (storageStatus == PermissionStatus.Granted)
                        {
                            var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions { PhotoSize = PhotoSize.Full });
                            if (file == null)
                                return;

                            await Navigation.NavigateTo((UploadsController m) => m.Create(item as ArticlePhotosGroup, file));
                        }
                        break;
                }
            });
            model.DeleteCommand = new Command(async (item) => 
            {
                // Connectivity is checked each time the command runs, not when the page is built.
                if (!connectivityService.IsConnected)
                {
                    await this.DisplayNotConnectedAlert();
                    return;
                }

                await TryOrAbort(() => delete(model, id, item as Photo));
            });
            model.SelectedCommand = new Command(async (item) => 
            {
                if (!connectivityService.IsConnected)
                {
                    await this.DisplayNotConnectedAlert();
                    return;
                }

                // Opens the picture details using the ID of the photo's Picture.
                await Navigation.NavigateTo((PicturesController m) => m.Details((item as Photo).Picture.ID));
            });

            model.PrepareUpdate();

            // load is handed to IfAppears instead of being awaited here.
            IfAppears(() => load(model, id));

            return Page(model, "Details", "Artikel");
        }
    }
}
