/*
 * One group of photo items for an article: the collection itself holds the photos, and the group
 * carries the article, a long and a short name, an untyped related entity and an upload count.
 */
using TELSALIA.Data.CMS.Models;
using TELSALIA.Library.Classes;
using System.Collections.Generic;

namespace TELSALIA.PflanzenCMS.Fotos.ViewModels
{
  public class ArticlePhotosGroup : ObservableCollection<object>
  {
    /// <summary>
    /// entity and uploadsCount are written straight to their fields, while the names go through
    /// their setters. The photos are then appended in their given order with AddRange.
    /// </summary>
    public ArticlePhotosGroup(Article article, object entity, IEnumerable<Photo> photos, string longName, string shortName, int uploadsCount)
    {
      this.Article = article;
      this.entity = entity;
      this.uploadsCount = uploadsCount;
      ShortName = shortName;
      LongName = longName;
      base.AddRange(photos);
    }
    /// <summary>
    /// Only code in this assembly can replace the article.
    /// </summary>
    public Article Article { get; internal set; }
    private string longName = null;
    public string LongName {
      get { return longName; }
      set { SetProperty(ref longName, value); } }
    private string shortName = null;
    public string ShortName { 
      get { return shortName; }
      set { SetProperty(ref shortName, value); }
    }

    private object entity = null;
    public object Entity
    {
      get { return entity; }
      set { SetProperty(ref entity , value); }
    }
    private int uploadsCount = 0;
    public int UploadsCount
    {
      get { return uploadsCount; }
      set { SetProperty(ref uploadsCount, value); }
    }
  }
}
