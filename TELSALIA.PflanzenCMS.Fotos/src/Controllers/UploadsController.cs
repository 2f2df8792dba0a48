/*
 * Keeps a local queue of article photos and later uploads it in one batch. Create builds an Upload
 * record from a picked media file and its pixel size, and save copies the file into app storage
 * and stores the record. Index lists the queue, either all of it or only one article or key group,
 * and its upload command runs the batch. Details shows one queued photo and lets the user rotate
 * it. Each page action sets up its commands first and defers loading until the page appears.
 */
using Microsoft.AppCenter.Analytics;
using TELSALIA.Core.Forms.Controllers;
using TELSALIA.Data.CMS.Interfaces;
using TELSALIA.Data.CMS.Models;
using TELSALIA.Library.Classes;
using TELSALIA.PflanzenCMS.Fotos.Extensions;
using TELSALIA.PflanzenCMS.Fotos.Interfaces;
using TELSALIA.PflanzenCMS.Fotos.Models;
using TELSALIA.PflanzenCMS.Fotos.Services;
using TELSALIA.PflanzenCMS.Fotos.ViewModels;
using Ninject;
using Plugin.Media.Abstractions;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SELTARIX.Library;
using SELTARIX.Library.Services;
using Xamarin.Forms;

namespace TELSALIA.PflanzenCMS.Fotos.Controllers
{
    /// <summary>
    /// Page actions return pages bound to view models, and the protected methods hold the work
    /// behind each command.
    /// </summary>
    public class UploadsController : BaseController
    {
        /// <summary>
        /// Copies a picked or captured photo into a "Data" folder under the app's documents so the
        /// queue does not depend on the media plugin's temporary file. A file name already in the
        /// folder gets _1, _2, ... appended, so no queued photo is overwritten.
        /// </summary>
        public string copyLocal(string filename)
        {
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            var data = Path.Combine(folder, "Data");
            if (!Directory.Exists(data)) Directory.CreateDirectory(data);

            var filepath = Path.Combine(data, Path.GetFileName(filename));
            for (var i = 1; File.Exists(filepath); i++)
                filepath = Path.Combine(data, $"{Path.GetFileNameWithoutExtension(filename)}_{i}{Path.GetExtension(filename)}");
            // The loop above leaves filepath on a free name, so the copy never hits an existing
            // file, and the source file is left where it was.
            File.Copy(filename, filepath);
            return filepath;
        }

        /// <summary>
        /// Sets the paging callback the list uses to fetch items, then runs the first load. A null
        /// group queries every queued upload, and otherwise only that article's uploads are
        /// queried, with the key null when the group entity is not an ArticleKey.
        /// </summary>
        protected async Task load(UploadsIndexViewModel model, ArticlePhotosGroup group)
        {
            using (model.BeginUpdate())
            {
                var uploadsRepository = UnitOfWork.Uploads;

                model.Items.LoadItems = async (search, pageIndex, pageSize) =>
                    await Try(() =>
                        group == null
                        ? uploadsRepository.FindAll(search, pageIndex, pageSize)
                        : uploadsRepository.FindAllForArticle(group.Article, group.Entity as ArticleKey, search, pageIndex, pageSize));

                var count = await model.Items.Load();
                // A null header clears the empty-queue message once items exist.
                model.Header = count == 0 ? "Es stehen keine Bilder zum Hochladen zur Verfügung" : null;
            }
        }

        protected async Task load(UploadsDetailViewModel model, long id)
        {
            using (model.BeginUpdate())
            {
                // Reads the record fresh by id, so a rotation saved earlier is shown.
                model.Entity = await UnitOfWork.Uploads.Get(id);

                model.Image = model.Entity.Path;
                model.Rotation = model.Entity.Rotation;
                // At 90 or 270 degrees the image lies sideways, so it is scaled by width over
                // height. For example, 4000x3000 at 90 gives 4000 / 3000 ≈ 1.33, and 0 or 180
                // gives 1.
                model.Scale = model.Rotation % 180 == 0 ? 1 : (double)model.Entity.Width / model.Entity.Height;
                View.Title = model.Entity.Name;
            }
        }

        /// <summary>
        /// Create has already built the entity, so no lookup is needed and nothing is awaited here.
        /// </summary>
        protected async Task load(UploadsCreateViewModel model)
        {
            using (model.BeginUpdate())
            {
                model.Image = model.Entity.Path;
                model.Rotation = model.Entity.Rotation;
                model.Scale = model.Rotation % 180 == 0 ? 1 : (double)model.Entity.Width / model.Entity.Height;
            }
        }

        /// <summary>
        /// Turns by 90 degrees, cycling 0, 90, 180, 270. For example, 270 + 90 = 360 wraps to 0.
        /// Only the stored angle changes, and the image file is untouched until upload passes the
        /// angle along.
        /// </summary>
        protected async Task rotate(UploadsDetailViewModel model)
        {
            var rotation = model.Entity.Rotation + 90;
            model.Entity.Rotation = rotation >= 360 ? rotation - 360 : rotation;
            model.Rotation = model.Entity.Rotation;
            model.Scale = model.Rotation % 180 == 0 ? 1 : (double)model.Entity.Width / model.Entity.Height;
            await UnitOfWork.Uploads.Update(model.Entity);
        }

        /// <summary>
        /// The record is deleted first and the file last, so a failed repository delete leaves both
        /// the list item and the file in place.
        /// </summary>
        protected async Task delete(UploadsIndexViewModel model, Upload upload)
        {
            await UnitOfWork.Uploads.Delete(upload);
            model.Items.Remove(upload);
            File.Delete(upload.Path);
        }

        /// <summary>
        /// Stops the user from leaving the page while photos upload one by one. The finally block
        /// restores the back button, busy flag and menu gesture even when an exception escapes.
        /// </summary>
        protected async Task upload(UploadsIndexViewModel model, ArticlePhotosGroup group, MasterDetailPage masterDetailPage)
        {
            var abortSignal = new Signal();
            try
            {
                NavigationPage.SetHasBackButton(View, false);
                View.IsBusy = true;
                masterDetailPage.IsGestureEnabled = false;

                // abortSignal is handed to the update scope and is only checked after a photo has
                // fully finished, so an abort never leaves a half-processed photo.
                using (model.BeginUpdate("Hochladen", abortSignal))
                {
                    model.ProgressBar = true;

                    var articlesRepository = UnitOfWork.Articles;

                    var combinedProgress = new CombinedProgress();
                    combinedProgress.BeginProgress("index");

                    // A page size of 9999 fetches the whole queue in one page, and TotalCount
                    // gives the progress total.
                    var allUploads = group != null
                        ? await UnitOfWork.Uploads.FindAllForArticle(group.Article, group.Entity as ArticleKey, null, 0, 9999)
                        : await UnitOfWork.Uploads.FindAll(null, 0, 9999);
                    var total = allUploads.TotalCount;
                    int count = 0;

                    foreach (var upload in allUploads.Items)
                    {
                        var mimeType = Files.GetMimeType(new FileInfo(upload.Path));
                        using (var fstream = File.OpenRead(upload.Path))
                        {
                            // Rotation / 90 turns the stored angle into quarter turns, 0 to 3.
                            var picture = await UnitOfWork.Pictures.Upload(Path.GetFileName(upload.Path), fstream, mimeType, upload.Rotation / 90);

                            var article = await articlesRepository.Get(upload.ArticleID);

                            // An ArticleKeyID of 0 means the photo belongs to the article itself,
                            // as Create sets when the group entity is not a key.
                            if (upload.ArticleKeyID == 0)
                            {
                                article.Photos.Add(new ArticlePhoto
                                {
                                    Picture = new PictureEntityReference(picture)
                                });

                                // The property paths tell Update which members to write, here the
                                // photo collection and each of its items.
                                await articlesRepository.Update(article, new string[] { nameof(Article.Photos), nameof(Article.Photos) + ".*" });
                            }
                            else
                            {
                                // Single throws unless exactly one key matches, which ends the
                                // batch; photos already processed stay uploaded and dequeued.
                                var key = article.Keys.Single(m => m.ArticleKeyID == upload.ArticleKeyID);

                                key.Photos.Add(new ArticleKeyPhoto
                                {
                                    Picture = new PictureEntityReference(picture)
                                });

                                await articlesRepository.Update(article, new string[] { nameof(Article.Keys), nameof(Article.Keys) + "." + nameof(ArticleKey.Photos), nameof(Article.Keys) + "." + nameof(ArticleKey.Photos) + ".*" });
                            }

                            // Drops the cached response for this article so the next read shows
                            // the new photo.
                            Kernel.Get<IContext>().Invalidate("api/articles/{id},id=" + upload.ArticleID);
                        }

                        // The queue record and file are removed only after the article update
                        // succeeded, so a failure keeps the photo queued for a retry.
                        await UnitOfWork.Uploads.Delete(upload);
                        File.Delete(upload.Path);

                        count++;
                        // The cast avoids integer division. With total 3, 100 / 3 would give 33
                        // and the last step 99 rather than 100.
                        combinedProgress.Progress("index", (100 / (double)total) * count);
                        model.Progress = combinedProgress.Percent / 100;
                        model.Status = $"{count} / {total}";

                        // The photo is matched by Path rather than by reference to find it in the
                        // visible list.
                        var foundInList = model.Items.SingleOrDefault(m => m.Path == upload.Path);
                        if (foundInList != null) model.Items.Remove(foundInList);

                        if (abortSignal.IsSet) break;
                    }
                }
                // The group's counter shows what is still queued for it, so after an abort the
                // photos not yet uploaded.
                if (group != null)
                {
                    group.UploadsCount = (await UnitOfWork.Uploads.FindAllForArticle(group.Article, group.Entity as ArticleKey)).TotalCount;
                    // Only a group-specific queue page closes itself when done.
                    await Navigation.PopAsync();
                }

                if (abortSignal.IsSet) await DisplayAlert("Abbruch", "Der Vorgang wurde abgebrochen!", "OK");
                else await DisplayAlert("Fertig", "Bilder wurden erfolgreich hochgeladen", "OK");
            }
            finally
            {
                NavigationPage.SetHasBackButton(View, true);
                View.IsBusy = false;
                masterDetailPage.IsGestureEnabled = true;
            }
        }

        /// <summary>
        /// The record's Path is replaced with the local copy before it is stored, so the queue
        /// keeps working if the plugin's file disappears. The group counter is bumped in place
        /// instead of re-queried.
        /// </summary>
        protected async Task save(UploadsCreateViewModel model, ArticlePhotosGroup group)
        {
            model.Entity.Path = copyLocal(model.Entity.Path);
            await UnitOfWork.Uploads.Create(model.Entity);
            group.UploadsCount++;
            await Navigation.PopAsync();
        }

        public Page Index(MasterDetailPage masterDetailPage, ArticlePhotosGroup group = null)
        {
            Analytics.TrackEvent("uploads.index");

            var model = Kernel.Get<UploadsIndexViewModel>();
            var connectivityService = Kernel.Get<IConnectivityService>();

            // The checks run in order: connection, a non-empty list, confirmation, and a second
            // confirmation when not on WLAN.
            model.UploadCommand = new Command(async item =>
            {
                if (!connectivityService.IsConnected)
                {
                    await this.DisplayNotConnectedAlert();
                    return;
                }

                if (!model.Items.Any())
                {
                    await DisplayAlert("Fehler", "Es stehen keine Bilder zum Hochladen zur Verfügung.", "OK");
                    return;
                }

                if (!await DisplayQuery("Bestätigung", "Bilder jetzt wirklich hochladen?")) return;
                if (!connectivityService.Wifi)
                {
                    if (!await DisplayQuery("Bestätigung", "Sie sind aktuell mit keinem WLAN verbunden! Trotzdem hochladen?")) return;
                }

                await TryOrAbort(async () => await upload(model, group, masterDetailPage));
            });

            model.ArticlesCommand = new Command(item =>
            {
                masterDetailPage.Detail = GetNavigationPage<HomeController>(m => m.Index(masterDetailPage.BindingContext as MainMenuViewModel, masterDetailPage));
            });

            model.SelectedCommand = new Command(async item =>
            {
                // Ignored while the model is updating, so a tap cannot open or delete a photo that
                // a running upload may be removing.
                if (model.Busy) return;
                await Navigation.NavigateTo<UploadsController>(m => m.Details((item as Upload).Id));
            });

            model.DeleteCommand = new Command(async item =>
            {
                if (model.Busy) return;
                await TryOrAbort(async () => await delete(model, item as Upload));
            });

            // The model is prepared for an update before loading is deferred until the page
            // appears.
            model.PrepareUpdate();
            IfAppears(async () =>
            {
                await load(model, group);
            });
            return Page(model, nameof(Index), "Hochladen");
        }

        public Page Details(long id)
        {
            Analytics.TrackEvent("uploads.details", new System.Collections.Generic.Dictionary<string, string> { { "id", id.ToString() } });

            var model = Kernel.Get<UploadsDetailViewModel>();
            model.RotateCommand = new Command(async () =>
            {
                await TryOrAbort(async () => await rotate(model));
            });

            model.PrepareUpdate();
            IfAppears(async () => await load(model, id));
            return Page(model, nameof(Details), "Bild laden..");
        }

        public Page Create(ArticlePhotosGroup group, MediaFile file)
        {
            Analytics.TrackEvent("uploads.create");

            var mediaService = Kernel.Get<IMediaService>();
            // size holds width at index 0 and height at index 1.
            var size = mediaService.GetSize(file.Path);

            var article = group.Article;
            var key = group.Entity as ArticleKey;

            // The article and key fields are copied in so the list can show names without loading
            // the article.
            var upload = new Upload
            {
                ArticleID = article.ArticleID,
                ArticleKeyID = key != null ? key.ArticleKeyID : 0,
                Name = article.Name,
                Name2 = article.Name2,
                Info = key?.Info,
                Value = key?.Value,

                Path = file.Path,
                Width = size[0],
                Height = size[1]
            };

            // Built directly rather than through Kernel because it needs the new upload as its
            // entity.
            var model = new UploadsCreateViewModel(upload);

            model.RotateCommand = new Command(async () => await TryOrAbort(async () => await rotate(model)));
            model.SaveCommand = new Command(async () => await TryOrAbort(async () => await save(model, group)));
            model.PrepareUpdate();
            IfAppears(async () =>
            {
                await load(model);
            });
            return Page(model, nameof(Create), "Bild hochladen");
        }
    }
}
