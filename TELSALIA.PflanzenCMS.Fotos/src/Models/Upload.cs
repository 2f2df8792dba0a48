namespace TELSALIA.PflanzenCMS.Fotos.Models
{
    /// <summary>
    /// A photo queued on the device for an article, or for one of its keys (ArticleKeyID 0 means
    /// the article itself).
    /// </summary>
    public class Upload : Entity
    {
        public long ArticleID { get; set; }
        public long ArticleKeyID { get; set; }
        public string Name { get; set; }
        public string Name2 { get; set; }
        public string Info { get; set; }
        public string Value { get; set; }

        public string Path { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        /// <summary>
        /// Degrees: 0, 90, 180 or 270.
        /// </summary>
        public int Rotation { get; set; }

        public string DisplayName => Value == null ? Name : $"{Name} ({Value})";
        public string SecondaryDisplayName => Info ?? Name2;
    }
}
