// Stands in for the nursery's CMS server: the routes the app calls, on data held in memory and
// seeded from data.json.
using System.Reflection;
using Newtonsoft.Json;
using SkiaSharp;
using TELSALIA.Data.CMS.Models;
using TELSALIA.Library.Classes;

namespace CmsServer
{
    public class User
    {
        public long UserID { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Name { get; set; }
        public long MemberID { get; set; }
    }

    public class Member
    {
        public long MemberID { get; set; }
        public string Name { get; set; }
        public long LogoID { get; set; }
    }

    public class StoredArticle : Article
    {
        public long MemberID { get; set; }
    }

    public class Data
    {
        public List<Member> Members { get; set; }
        public List<User> Users { get; set; }
        public List<StoredArticle> Articles { get; set; }
        public List<Picture> Pictures { get; set; }
        public List<Currency> Currencies { get; set; }
        public Dictionary<long, byte[]> Files { get; } = new Dictionary<long, byte[]>();
        public Dictionary<string, User> Tokens { get; } = new Dictionary<string, User>();
        public string BaseUrl { get; set; }
    }

    public class Login
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }

    public static class Server
    {
        /// <summary>
        /// The server on the address given by --urls, with the seed data loaded.
        /// </summary>
        public static WebApplication Build(string[] args)
        {
            var app = WebApplication.CreateBuilder(args).Build();
            var data = JsonConvert.DeserializeObject<Data>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
            foreach (var picture in data.Pictures)
                data.Files[picture.FileID] = image(picture.ID);
            // Picture addresses name the server, known once it listens.
            app.Lifetime.ApplicationStarted.Register(() =>
            {
                data.BaseUrl = app.Urls.First().TrimEnd('/') + "/";
                foreach (var picture in data.Pictures)
                    picture.Url = data.BaseUrl + "api/files/" + picture.FileID;
                foreach (var photo in photos(data))
                    photo.Picture = new PictureEntityReference(picture(data, photo.Picture.ID));
            });

            app.Use(async (context, next) =>
            {
                if (context.Request.Path != "/api/account/login" && !data.Tokens.ContainsKey(context.Request.Headers["Token"].ToString()))
                {
                    context.Response.StatusCode = 401;
                    await context.Response.WriteAsync("Nicht angemeldet");
                    return;
                }
                try
                {
                    await next();
                }
                catch (BadHttpRequestException e)
                {
                    context.Response.StatusCode = e.StatusCode;
                    await context.Response.WriteAsync(e.Message);
                }
            });

            app.MapPost("/api/account/login", (Login login) =>
            {
                var user = data.Users.SingleOrDefault(m => m.UserName == login.UserName && m.Password == login.Password);
                if (user == null)
                    return json(new AccountInfo { Error = "Benutzername oder Passwort falsch" });
                var token = Guid.NewGuid().ToString("N");
                lock (data) data.Tokens[token] = user;
                var member = data.Members.Single(m => m.MemberID == user.MemberID);
                return json(new AccountInfo { Token = token, MemberID = member.MemberID, Member = member.Name, UserID = user.UserID, User = user.Name, Logo = picture(data, member.LogoID) });
            });

            app.MapGet("/api/search", (HttpRequest request, string term, int pageIndex, int pageSize, string orderBy, string args) =>
            {
                var searchArgs = JsonConvert.DeserializeObject<SearchArgs>(args ?? "{}");
                var member = data.Tokens[request.Headers["Token"]].MemberID;
                var order = typeof(Article).GetProperty(orderBy ?? nameof(Article.Title)) ?? throw new BadHttpRequestException("Unbekannte Sortierung " + orderBy);
                var found = data.Articles.Where(m => m.MemberID == member && (searchArgs.OwnerMemberID == null || searchArgs.OwnerMemberID == member) && matches(m, term))
                    .OrderBy(m => order.GetValue(m)).ToList();
                var items = found.Skip(pageIndex * pageSize).Take(pageSize).Select(m => new Item { ID = m.ArticleID, Title = m.Title, Title2 = m.Name2, RowVersion = m.RowVersion, Picture = m.Photos.FirstOrDefault()?.Picture });
                return json(new Paginated<Item>(pageIndex, pageSize, items, found.Count));
            });

            app.MapGet("/api/articles/{id}", (long id) => json(article(data, id)));
            app.MapGet("/api/articles", (string ids) => json(ids.Split(',').Select(m => article(data, long.Parse(m))).ToArray()));
            app.MapPut("/api/articles/{id}", async (HttpRequest request, long id, string paths) =>
            {
                var changed = JsonConvert.DeserializeObject<Article>(await new StreamReader(request.Body).ReadToEndAsync());
                var names = paths.Split(',');
                lock (data)
                {
                    var stored = article(data, id);
                    if (names.Contains(nameof(Article.Photos)))
                        stored.Photos = withIds(data, changed.Photos);
                    if (names.Contains(nameof(Article.Keys) + "." + nameof(ArticleKey.Photos)))
                        foreach (var key in changed.Keys)
                            stored.Keys.Single(m => m.ArticleKeyID == key.ArticleKeyID).Photos = withIds(data, key.Photos);
                    stored.RowVersion++;
                    return json(stored);
                }
            });

            app.MapGet("/api/pictures/{id}", (long id) => json(picture(data, id)));
            app.MapPost("/api/pictures/{id}/rotate", (long id) =>
            {
                lock (data)
                {
                    var picture = Server.picture(data, id);
                    data.Files[picture.FileID] = rotate(data.Files[picture.FileID], 1);
                    picture.Revision++;
                    return json(picture);
                }
            });
            app.MapPost("/api/pictures", async (HttpRequest request, string name, int quarterTurns) =>
            {
                var body = new MemoryStream();
                await request.Body.CopyToAsync(body);
                lock (data)
                {
                    var picture = new Picture { ID = data.Pictures.Max(m => m.ID) + 1, FileID = data.Files.Keys.Max() + 1, Name = name, CreatedOn = DateTime.Now };
                    data.Files[picture.FileID] = rotate(body.ToArray(), quarterTurns);
                    picture.Url = data.BaseUrl + "api/files/" + picture.FileID;
                    data.Pictures.Add(picture);
                    return json(picture);
                }
            });
            app.MapGet("/api/files/{id}", (long id) => data.Files.TryGetValue(id, out var file) ? Results.Bytes(file, "image/png") : Results.NotFound());

            app.MapGet("/api/currencies", (string search, int pageIndex, int pageSize) =>
            {
                var found = data.Currencies.Where(m => string.IsNullOrEmpty(search) || (m.Name + " " + m.NameShort).Contains(search, StringComparison.OrdinalIgnoreCase)).ToList();
                return json(new Paginated<Currency>(pageIndex, pageSize, found.Skip(pageIndex * pageSize).Take(pageSize), found.Count));
            });
            return app;
        }

        private static IResult json(object value) => Results.Text(JsonConvert.SerializeObject(value), "application/json");

        private static IEnumerable<Photo> photos(Data data) => data.Articles.SelectMany(m => m.Photos.Cast<Photo>().Concat(m.Keys.SelectMany(k => k.Photos)));

        private static StoredArticle article(Data data, long id) => data.Articles.SingleOrDefault(m => m.ArticleID == id) ?? throw new BadHttpRequestException($"Artikel {id} nicht gefunden", 404);

        private static Picture picture(Data data, long id)
        {
            return data.Pictures.SingleOrDefault(m => m.ID == id) ?? throw new BadHttpRequestException($"Bild {id} nicht gefunden", 404);
        }

        /// <summary>
        /// The photo list as stored: new photos (PhotoID 0) get the next free ids.
        /// </summary>
        private static List<T> withIds<T>(Data data, List<T> photos) where T : Photo
        {
            var next = Server.photos(data).Select(m => m.PhotoID).DefaultIfEmpty().Max();
            foreach (var photo in photos.Where(m => m.PhotoID == 0))
                photo.PhotoID = ++next;
            return photos;
        }

        private static bool matches(Article article, string term)
        {
            bool has(string text) => text != null && text.Contains(term, StringComparison.OrdinalIgnoreCase);
            return string.IsNullOrEmpty(term) || has(article.Name) || has(article.Name2) || has(article.Title)
                || article.Keys.Any(m => has(m.Value) || has(m.EAN) || has(m.Info));
        }

        /// <summary>
        /// A seed picture's image: 64x48 in a colour of its own.
        /// </summary>
        private static byte[] image(long id)
        {
            using var bitmap = new SKBitmap(64, 48);
            bitmap.Erase(new SKColor((byte)(id * 70), (byte)(id * 130), (byte)(id * 190)));
            return bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray();
        }

        /// <summary>
        /// The image turned clockwise by the quarter turns, as PNG.
        /// </summary>
        private static byte[] rotate(byte[] file, int quarterTurns)
        {
            using var source = SKBitmap.Decode(file) ?? throw new BadHttpRequestException("Kein Bild");
            var turns = ((quarterTurns % 4) + 4) % 4;
            using var turned = turns % 2 == 0 ? new SKBitmap(source.Width, source.Height) : new SKBitmap(source.Height, source.Width);
            using (var canvas = new SKCanvas(turned))
            {
                canvas.Translate(turned.Width / 2f, turned.Height / 2f);
                canvas.RotateDegrees(turns * 90);
                canvas.Translate(-source.Width / 2f, -source.Height / 2f);
                canvas.DrawBitmap(source, 0, 0);
            }
            return turned.Encode(SKEncodedImageFormat.Png, 100).ToArray();
        }
    }
}
