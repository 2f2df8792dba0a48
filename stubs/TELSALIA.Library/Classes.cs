// Stands in for the maker's TELSALIA.Library: the app, its kernel and paged collections.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace TELSALIA.Library.Classes
{
    /// <summary>
    /// One page of a larger result.
    /// </summary>
    public class Paginated<T>
    {
        public Paginated() { }

        public Paginated(int pageIndex, int pageSize, IEnumerable<T> items, int totalCount)
        {
            PageIndex = pageIndex;
            PageSize = pageSize;
            Items = new List<T>(items);
            TotalCount = totalCount;
        }

        public int PageIndex { get; set; }
        public int PageSize { get; set; }
        public List<T> Items { get; set; } = new List<T>();
        public int TotalCount { get; set; }
    }

    public class ObservableCollection<T> : System.Collections.ObjectModel.ObservableCollection<T>
    {
        public void AddRange(IEnumerable<T> items)
        {
            foreach (var item in items)
                Add(item);
        }

        protected bool SetProperty<TValue>(ref TValue field, TValue value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<TValue>.Default.Equals(field, value))
                return false;
            field = value;
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
            return true;
        }
    }

    /// <summary>
    /// What a list control needs to load, page and reload a collection without knowing its items.
    /// </summary>
    public interface IPaginatedCollection
    {
        Task<int> Load(string search = null);
        Task LoadMore();
        Task<int> Reload();
    }

    /// <summary>
    /// A collection filled page by page through LoadItems (search, page index, page size).
    /// </summary>
    public class PaginatedCollection<T> : ObservableCollection<T>, IPaginatedCollection
    {
        private string search = null;
        private int loadedPages = 0;

        public int PageSize { get; set; } = 20;
        public int TotalCount { get; private set; }
        public Func<string, int, int, Task<Paginated<T>>> LoadItems { get; set; }
        /// <summary>
        /// Called for each loaded page (page index, page size) before a reload.
        /// </summary>
        public Action<int, int> InvalidateItems { get; set; }

        /// <summary>
        /// Clears the collection and loads the first page; returns the total count.
        /// </summary>
        public async Task<int> Load(string search = null)
        {
            this.search = search;
            loadedPages = 0;
            TotalCount = 0;
            Clear();
            await loadPage();
            return TotalCount;
        }

        public async Task LoadMore()
        {
            if (Count < TotalCount)
                await loadPage();
        }

        /// <summary>
        /// Invalidates the loaded pages, then loads again with the last search.
        /// </summary>
        public Task<int> Reload()
        {
            for (var pageIndex = 0; pageIndex < loadedPages; pageIndex++)
                InvalidateItems?.Invoke(pageIndex, PageSize);
            return Load(search);
        }

        private async Task loadPage()
        {
            var page = await LoadItems(search, loadedPages, PageSize);
            // A failed load yields no page and leaves the collection as it is.
            if (page == null)
                return;
            loadedPages++;
            TotalCount = page.TotalCount;
            AddRange(page.Items);
        }
    }
}
