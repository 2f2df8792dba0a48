// Stands in for the maker's CMS client TELSALIA.Data.CMS: reads through a cache kept on the
// device, writes to the CMS server over HTTP.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Ninject.Modules;
using TELSALIA.Data.CMS.Interfaces;
using TELSALIA.Data.CMS.Models;
using TELSALIA.Library.Classes;

namespace TELSALIA.Data.CMS.Interfaces
{
    public interface IUnitOfWork
    {
        string Token { get; set; }
        string EndPoint { get; set; }
        AccountRepository Account { get; }
        ArticlesRepository Articles { get; }
        SearchRepository Search { get; }
        PicturesRepository Pictures { get; }
        FilesRepository Files { get; }
        CurrenciesRepository Currencies { get; }
        Repository Baskets { get; }
        /// <summary>
        /// Drops the cached entry that the call reads, or all under a repository's route.
        /// </summary>
        void Invalidate(Expression<Func<IUnitOfWork, object>> call);
    }

    /// <summary>
    /// The cache of server answers, each under its route and arguments.
    /// </summary>
    public interface IContext
    {
        bool TryGet<T>(string key, out T value);
        void Set(string key, object value);
        /// <summary>
        /// Drops the entry of that key and every entry under it.
        /// </summary>
        void Invalidate(string prefix);
        void InvalidateAll();
    }
}

namespace TELSALIA.Data.CMS
{
    /// <summary>
    /// The cache, kept in a file in the app data folder across starts.
    /// </summary>
    public class Context : IContext
    {
        private readonly string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "TELSALIA.Data.CMS", "cache.json");
        private readonly Dictionary<string, string> entries;

        public Context()
        {
            entries = File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
        }

        private void save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(entries));
        }

        public bool TryGet<T>(string key, out T value)
        {
            lock (entries)
            {
                var found = entries.TryGetValue(key, out var json);
                value = found ? JsonConvert.DeserializeObject<T>(json) : default;
                return found;
            }
        }

        public void Set(string key, object value)
        {
            lock (entries)
            {
                entries[key] = JsonConvert.SerializeObject(value);
                save();
            }
        }

        public void Invalidate(string prefix)
        {
            lock (entries)
            {
                foreach (var key in entries.Keys.Where(m => m == prefix || m.StartsWith(prefix + ",") || m.StartsWith(prefix + "/")).ToList())
                    entries.Remove(key);
                save();
            }
        }

        public void InvalidateAll()
        {
            lock (entries)
            {
                entries.Clear();
                save();
            }
        }
    }

    public class CMSModule : NinjectModule
    {
        public override void Load()
        {
            Bind<IContext>().To<Context>().InSingletonScope();
        }
    }

    /// <summary>
    /// Reads take the cache first, else the server, and keep what came back; writes always go to
    /// the server.
    /// </summary>
    public class UnitOfWork : IUnitOfWork
    {
        private static readonly HttpClient client = new HttpClient();

        public UnitOfWork(IContext context)
        {
            Context = context;
        }

        /// <summary>
        /// Another way to the same cache and server.
        /// </summary>
        protected UnitOfWork(UnitOfWork unitOfWork) : this(unitOfWork.Context)
        {
            Token = unitOfWork.Token;
            EndPoint = unitOfWork.EndPoint;
        }

        public IContext Context { get; }
        public string Token { get; set; }
        public string EndPoint { get; set; }

        public AccountRepository Account => new AccountRepository(this);
        public ArticlesRepository Articles => new ArticlesRepository(this);
        public SearchRepository Search => new SearchRepository(this);
        public PicturesRepository Pictures => new PicturesRepository(this);
        public FilesRepository Files => new FilesRepository(this);
        public CurrenciesRepository Currencies => new CurrenciesRepository(this);
        public Repository Baskets => new Repository(this, "api/baskets");

        public void Invalidate(Expression<Func<IUnitOfWork, object>> call)
        {
            var keys = new KeyUnitOfWork(this, null);
            var result = call.Compile()(keys);
            Context.Invalidate(result is Repository repository ? repository.Route : keys.Key);
        }

        /// <summary>
        /// Reads the entry of that key through the cache.
        /// </summary>
        protected internal virtual async Task<T> Read<T>(string key, Func<Task<T>> remote)
        {
            if (Context.TryGet<T>(key, out var cached))
                return cached;
            var value = await remote();
            Context.Set(key, value);
            return value;
        }

        internal static string Format(object value)
        {
            switch (value)
            {
                case null: return "";
                case string text: return text;
                case long[] ids: return string.Join(",", ids);
                case IFormattable formattable: return formattable.ToString(null, CultureInfo.InvariantCulture);
                default: return JsonConvert.SerializeObject(value);
            }
        }

        /// <summary>
        /// Sends a request to the server with the token; a failure throws with the server's message.
        /// </summary>
        internal async Task<T> Send<T>(HttpMethod method, string path, HttpContent content = null)
        {
            var request = new HttpRequestMessage(method, new Uri(new Uri(EndPoint.TrimEnd('/') + "/"), path)) { Content = content };
            request.Headers.Add("Token", Token ?? "");
            using (var response = await client.SendAsync(request))
            {
                var text = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                    throw new HttpRequestException(string.IsNullOrEmpty(text) ? response.ReasonPhrase : text);
                return JsonConvert.DeserializeObject<T>(text);
            }
        }

        internal Task<T> Send<T>(HttpMethod method, string path, object body)
        {
            return Send<T>(method, path, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"));
        }
    }

    /// <summary>
    /// Reads only the cache: null where nothing is cached.
    /// </summary>
    public class CacheOnlyUnitOfWork : UnitOfWork
    {
        public CacheOnlyUnitOfWork(UnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        protected internal override Task<T> Read<T>(string key, Func<Task<T>> remote)
        {
            Context.TryGet<T>(key, out var cached);
            return Task.FromResult(cached);
        }

        /// <summary>
        /// Stores the value under the key that the call reads.
        /// </summary>
        public async Task Cache<T>(T value, Func<IUnitOfWork, Task> call)
        {
            var keys = new KeyUnitOfWork(this, value);
            await call(keys);
            Context.Set(keys.Key, value);
        }
    }

    /// <summary>
    /// Reads only the server, and keeps nothing.
    /// </summary>
    public class RemoteOnlyUnitOfWork : UnitOfWork
    {
        public RemoteOnlyUnitOfWork(UnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        protected internal override Task<T> Read<T>(string key, Func<Task<T>> remote)
        {
            return remote();
        }
    }

    /// <summary>
    /// Notes the key of the read it is given and answers with the given value, touching neither
    /// cache nor server.
    /// </summary>
    internal class KeyUnitOfWork : UnitOfWork
    {
        private readonly object value;

        public KeyUnitOfWork(UnitOfWork unitOfWork, object value) : base(unitOfWork)
        {
            this.value = value;
        }

        public string Key { get; private set; }

        protected internal override Task<T> Read<T>(string key, Func<Task<T>> remote)
        {
            Key = key;
            return Task.FromResult(value is T typed ? typed : default);
        }
    }

    public class Repository
    {
        protected readonly UnitOfWork unitOfWork;

        internal Repository(UnitOfWork unitOfWork, string route)
        {
            this.unitOfWork = unitOfWork;
            Route = route;
        }

        public string Route { get; }

        /// <summary>
        /// Reads route/path with the arguments as a query; the cache key is the route template and
        /// the arguments, such as "api/articles/{id},id=5".
        /// </summary>
        protected Task<T> read<T>(string template, string path, params (string Name, object Value)[] arguments)
        {
            var key = Route + template + string.Concat(arguments.Select(m => $",{m.Name}={UnitOfWork.Format(m.Value)}"));
            var query = string.Join("&", arguments.Where(m => !template.Contains("{" + m.Name + "}")).Select(m => $"{m.Name}={WebUtility.UrlEncode(UnitOfWork.Format(m.Value))}"));
            return unitOfWork.Read(key, () => unitOfWork.Send<T>(HttpMethod.Get, Route + path + (query == "" ? "" : "?" + query)));
        }
    }

    public class AccountRepository : Repository
    {
        internal AccountRepository(UnitOfWork unitOfWork) : base(unitOfWork, "api/account") { }

        public Task<AccountInfo> Login(string userName, string password)
        {
            return unitOfWork.Send<AccountInfo>(HttpMethod.Post, Route + "/login", new { UserName = userName, Password = password });
        }
    }

    public class ArticlesRepository : Repository
    {
        internal ArticlesRepository(UnitOfWork unitOfWork) : base(unitOfWork, "api/articles") { }

        public Task<Article> Get(long id) => read<Article>("/{id}", "/" + id, ("id", id));

        public Task<Article[]> Get(long[] ids) => read<Article[]>("", "", ("ids", ids));

        /// <summary>
        /// Stores the article's fields named by the paths, such as "Photos" and "Photos.*".
        /// </summary>
        public Task<Article> Update(Article article, string[] paths)
        {
            return unitOfWork.Send<Article>(HttpMethod.Put, $"{Route}/{article.ArticleID}?paths={WebUtility.UrlEncode(string.Join(",", paths))}", (object)article);
        }
    }

    public class SearchRepository : Repository
    {
        internal SearchRepository(UnitOfWork unitOfWork) : base(unitOfWork, "api/search") { }

        public Task<Paginated<Item>> Search(string term, int pageIndex, int pageSize, string orderBy, SearchArgs args)
        {
            return read<Paginated<Item>>("", "", ("term", term), ("pageIndex", pageIndex), ("pageSize", pageSize), ("orderBy", orderBy), ("args", args));
        }
    }

    public class PicturesRepository : Repository
    {
        internal PicturesRepository(UnitOfWork unitOfWork) : base(unitOfWork, "api/pictures") { }

        public Task<Picture> Get(long id) => read<Picture>("/{id}", "/" + id, ("id", id));

        /// <summary>
        /// Turns the picture's image a quarter on the server.
        /// </summary>
        public Task<Picture> Rotate(long id)
        {
            return unitOfWork.Send<Picture>(HttpMethod.Post, $"{Route}/{id}/rotate", (object)new { });
        }

        /// <summary>
        /// Stores the image turned by the given quarter turns as a new picture.
        /// </summary>
        public Task<Picture> Upload(string name, Stream stream, string mimeType, int quarterTurns)
        {
            var content = new StreamContent(stream);
            content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(mimeType);
            return unitOfWork.Send<Picture>(HttpMethod.Post, $"{Route}?name={WebUtility.UrlEncode(name)}&quarterTurns={quarterTurns}", content);
        }
    }

    public class FilesRepository : Repository
    {
        internal FilesRepository(UnitOfWork unitOfWork) : base(unitOfWork, "api/files") { }

        /// <summary>
        /// The address of a file's image in a size; the revision makes a changed image a new address.
        /// </summary>
        public string Url(long fileID, int width, int height, PictureDisplayMode mode, ScaleMode scale, int revision)
        {
            return $"{unitOfWork.EndPoint.TrimEnd('/')}/{Route}/{fileID}?width={width}&height={height}&mode={mode}&scale={scale}&revision={revision}";
        }
    }

    public class CurrenciesRepository : Repository
    {
        internal CurrenciesRepository(UnitOfWork unitOfWork) : base(unitOfWork, "api/currencies") { }

        public Task<Paginated<Currency>> FindAll(string search, int pageIndex, int pageSize)
        {
            return read<Paginated<Currency>>("", "", ("search", search), ("pageIndex", pageIndex), ("pageSize", pageSize));
        }
    }
}
