// Stands in for the maker's CMS client TELSALIA.Data.CMS: the models the server sends.
using System;
using System.Collections.Generic;

namespace TELSALIA.Data.CMS
{
    public enum PictureDisplayMode
    {
        Custom,
        Content,
    }

    public enum ScaleMode
    {
        AspectFill,
        Normal,
        None,
    }
}

namespace TELSALIA.Data.CMS.Models
{
    public class Article
    {
        public long ArticleID { get; set; }
        public string Name { get; set; }
        public string Name2 { get; set; }
        public string Title { get; set; }
        public long RowVersion { get; set; }
        public List<ArticlePhoto> Photos { get; set; } = new List<ArticlePhoto>();
        public List<ArticleKey> Keys { get; set; } = new List<ArticleKey>();
    }

    /// <summary>
    /// A variant of an article, with photos of its own.
    /// </summary>
    public class ArticleKey
    {
        public long ArticleKeyID { get; set; }
        public string Value { get; set; }
        public string EAN { get; set; }
        public string Info { get; set; }
        public List<ArticleKeyPhoto> Photos { get; set; } = new List<ArticleKeyPhoto>();
    }

    public class Photo
    {
        /// <summary>
        /// 0 until the server stores the photo.
        /// </summary>
        public long PhotoID { get; set; }
        public PictureEntityReference Picture { get; set; }
    }

    public class ArticlePhoto : Photo
    {
    }

    public class ArticleKeyPhoto : Photo
    {
    }

    public class Picture
    {
        public long ID { get; set; }
        public string Name { get; set; }
        public long FileID { get; set; }
        /// <summary>
        /// Counts the changes of the picture's image, such as rotations.
        /// </summary>
        public int Revision { get; set; }
        public string External_Key { get; set; }
        public string External_COR_ID { get; set; }
        /// <summary>
        /// The address of the picture's image file.
        /// </summary>
        public string Url { get; set; }
        public DateTime CreatedOn { get; set; }
    }

    /// <summary>
    /// Points at a picture and gives addresses of its image in a size.
    /// </summary>
    public class PictureEntityReference
    {
        public PictureEntityReference() { }

        public PictureEntityReference(long id, string url, PictureDisplayMode mode = PictureDisplayMode.Content)
        {
            ID = id;
            Url = url;
            Mode = mode;
        }

        public PictureEntityReference(Picture picture) : this(picture.ID, picture.Url)
        {
            Name = picture.Name;
            CreatedOn = picture.CreatedOn;
        }

        public long ID { get; set; }
        public string Url { get; set; }
        public string Name { get; set; }
        public DateTime CreatedOn { get; set; }
        public PictureDisplayMode Mode { get; set; } = PictureDisplayMode.Content;

        public string ThumbUrl100x100 => Size(100, 100, ScaleMode.AspectFill);
        public string CreatedOnInfo => CreatedOn.ToString("dd.MM.yyyy HH:mm");

        public string Size(int width, int height, ScaleMode scale)
        {
            return Url == null ? null : $"{Url}?width={width}&height={height}&mode={Mode}&scale={scale}";
        }
    }

    /// <summary>
    /// One search hit.
    /// </summary>
    public class Item
    {
        public long ID { get; set; }
        public string Title { get; set; }
        public string Title2 { get; set; }
        public long RowVersion { get; set; }
        public PictureEntityReference Picture { get; set; }
    }

    public class Currency
    {
        public string Name { get; set; }
        public string NameShort { get; set; }
    }

    public class SearchArgs
    {
        public SearchArgs() { }

        public SearchArgs(Type type)
        {
            Type = type.Name;
        }

        /// <summary>
        /// The name of the model searched for.
        /// </summary>
        public string Type { get; set; }
        public bool? Inactive { get; set; }
        public string CultreInfo { get; set; }
        public long? OwnerMemberID { get; set; }
        /// <summary>
        /// Fields the hits carry besides their titles.
        /// </summary>
        public string[] Select { get; set; }
    }

    /// <summary>
    /// The server's answer to a sign-in: Error, or the token and the user's data.
    /// </summary>
    public class AccountInfo
    {
        public string Error { get; set; }
        public string Token { get; set; }
        public long MemberID { get; set; }
        public long UserID { get; set; }
        public string User { get; set; }
        public string Member { get; set; }
        public Picture Logo { get; set; }
    }
}
