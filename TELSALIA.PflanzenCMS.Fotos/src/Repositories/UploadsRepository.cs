/*
 * Keeps the photo upload queue as one JSON list in the local app data folder. Every call reads the
 * whole file, and every change rewrites it. Edits go through change, which reads, edits and writes
 * back inside one lock; queries read under the same lock and page the list in memory. Every method
 * finishes its work before it returns an already completed task.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TELSALIA.Data.CMS.Models;
using TELSALIA.Library.Classes;
using TELSALIA.PflanzenCMS.Fotos.Interfaces;
using TELSALIA.PflanzenCMS.Fotos.Models;

namespace TELSALIA.PflanzenCMS.Fotos.Repositories
{
    /// <summary>
    /// The upload queue on the device, kept as one JSON file in the app data folder.
    /// </summary>
    public class UploadsRepository : IUploadsRepository
    {
        private readonly string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "TELSALIA.PflanzenCMS.Fotos", "uploads.json");

        private List<Upload> read()
        {
            // A missing file reads as an empty queue, so the first call needs no setup.
            return File.Exists(path) ? JsonConvert.DeserializeObject<List<Upload>>(File.ReadAllText(path)) : new List<Upload>();
        }

        /// <summary>
        /// Runs the change on the stored list and writes it back.
        /// </summary>
        private T change<T>(Func<List<Upload>, T> action)
        {
            // Holding the lock from read to write stops two changes from both editing the old
            // list, which would lose one of the edits. The lock covers only this instance, which
            // CoreModule binds as a singleton.
            lock (this)
            {
                var uploads = read();
                var result = action(uploads);
                // The folder may not exist before the first write.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, JsonConvert.SerializeObject(uploads));
                return result;
            }
        }

        private Task<Paginated<Upload>> page(Func<Upload, bool> filter, string search, int pageIndex, int pageSize)
        {
            List<Upload> found;
            lock (this)
                found = read().Where(m => filter(m) && (string.IsNullOrEmpty(search) || m.DisplayName.IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0)).OrderBy(m => m.Id).ToList();
            // The total is the number of matches before paging. For example, with 45 matches,
            // pageIndex 2 and pageSize 20 skip 40 and give the last 5, with a total of 45.
            return Task.FromResult(new Paginated<Upload>(pageIndex, pageSize, found.Skip(pageIndex * pageSize).Take(pageSize), found.Count));
        }

        public Task<Paginated<Upload>> FindAll(string search, int pageIndex, int pageSize, string orderBy = null)
        {
            return page(m => true, search, pageIndex, pageSize);
        }

        public Task<Paginated<Upload>> FindAllForArticle(Article article, ArticleKey articleKey = null, string search = null, int pageIndex = 0, int pageSize = 20, string orderBy = null)
        {
            // Only exact article and key pairs match, so the article's own photos are listed apart
            // from each key's photos.
            var articleKeyID = articleKey?.ArticleKeyID ?? 0;
            return page(m => m.ArticleID == article.ArticleID && m.ArticleKeyID == articleKeyID, search, pageIndex, pageSize);
        }

        public Task<Upload> Get(long id)
        {
            lock (this)
                return Task.FromResult(read().SingleOrDefault(m => m.Id == id));
        }

        public Task<Upload> Create(Upload entity)
        {
            return Task.FromResult(change(uploads =>
            {
                // Ids continue from the highest stored one, so ids 3 and 7 give 8. An empty queue
                // starts at 1, because DefaultIfEmpty yields 0.
                entity.Id = uploads.Select(m => m.Id).DefaultIfEmpty().Max() + 1;
                uploads.Add(entity);
                return entity;
            }));
        }

        /// <summary>
        /// Replaces the stored entry of the entity's Id; an entity not stored yet is left alone.
        /// </summary>
        public Task<Upload> Update(Upload entity)
        {
            return Task.FromResult(change(uploads =>
            {
                var index = uploads.FindIndex(m => m.Id == entity.Id);
                if (index >= 0)
                    uploads[index] = entity;
                return entity;
            }));
        }

        public Task Delete(Upload entity)
        {
            return Task.FromResult(change(uploads => uploads.RemoveAll(m => m.Id == entity.Id)));
        }

        public Task<bool> Any()
        {
            lock (this)
                return Task.FromResult(read().Any());
        }

        public Task<int> Count()
        {
            lock (this)
                return Task.FromResult(read().Count);
        }
    }
}
