// Stands in for the maker's TELSALIA.Core.Forms: view models with busy state, validation and lists.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using SELTARIX.Library;
using TELSALIA.Library.Classes;

namespace TELSALIA.Core.Forms.ViewModels
{
    /// <summary>
    /// Runs an action when disposed, ending what its creator began.
    /// </summary>
    internal class Update : IDisposable
    {
        private readonly Action end;

        public Update(Action end)
        {
            this.end = end;
        }

        public void Dispose()
        {
            end();
        }
    }

    /// <summary>
    /// Errors of one round of validation, each under the name of its field.
    /// </summary>
    public class ModelState<T>
    {
        private readonly Action changed;

        public ModelState(Action changed)
        {
            this.changed = changed;
        }

        public List<KeyValuePair<string, string>> Errors { get; } = new List<KeyValuePair<string, string>>();

        public bool Valid => Errors.Count == 0;

        public void AddError(Expression<Func<T, object>> field, string error)
        {
            var body = field.Body is UnaryExpression unary ? unary.Operand : field.Body;
            Errors.Add(new KeyValuePair<string, string>(((MemberExpression)body).Member.Name, error));
        }

        /// <summary>
        /// Starts a new round: the errors of the last one are dropped.
        /// </summary>
        public IDisposable BeginUpdate()
        {
            Errors.Clear();
            return new Update(changed);
        }
    }

    /// <summary>
    /// T is the view model's own type, so that validation names its fields.
    /// </summary>
    public class BaseViewModel<T> : INotifyPropertyChanged
    {
        private int updates = 0;

        public BaseViewModel()
        {
            ModelState = new ModelState<T>(() => OnPropertyChanged(nameof(ModelState)));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ModelState<T> ModelState { get; }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetProperty<TValue>(ref TValue field, TValue value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<TValue>.Default.Equals(field, value))
                return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        private bool busy = false;
        public bool Busy
        {
            get { return busy; }
            set
            {
                if (SetProperty(ref busy, value))
                    OnPropertyChanged(nameof(Ready));
            }
        }

        public bool Ready => !Busy;

        private string busyTitle = null;
        public string BusyTitle
        {
            get { return busyTitle; }
            set { SetProperty(ref busyTitle, value); }
        }

        private bool progressBar = false;
        public bool ProgressBar
        {
            get { return progressBar; }
            set { SetProperty(ref progressBar, value); }
        }

        private double progress = 0;
        public double Progress
        {
            get { return progress; }
            set { SetProperty(ref progress, value); }
        }

        private string status = null;
        public string Status
        {
            get { return status; }
            set { SetProperty(ref status, value); }
        }

        private Signal abortSignal = null;
        /// <summary>
        /// Set while an update can be aborted; the busy indicator's abort button sets it.
        /// </summary>
        public Signal AbortSignal
        {
            get { return abortSignal; }
            set { SetProperty(ref abortSignal, value); }
        }

        /// <summary>
        /// Shows the model busy until the first update ends, so a page shows no stale data before it loads.
        /// </summary>
        public void PrepareUpdate()
        {
            Busy = true;
        }

        /// <summary>
        /// Marks the model busy until the returned scope is disposed; scopes nest, and the last one
        /// to end makes the model ready again.
        /// </summary>
        public IDisposable BeginUpdate(string title = null, Signal abortSignal = null)
        {
            lock (this)
            {
                if (updates++ == 0)
                {
                    ProgressBar = false;
                    Progress = 0;
                    Status = null;
                }
                if (title != null || updates == 1)
                    BusyTitle = title;
                if (abortSignal != null || updates == 1)
                    AbortSignal = abortSignal;
                Busy = true;
            }
            return new Update(() =>
            {
                lock (this)
                {
                    if (--updates == 0)
                    {
                        AbortSignal = null;
                        Busy = false;
                    }
                }
            });
        }
    }

    public class BaseItemsViewModel<T> : BaseViewModel<BaseItemsViewModel<T>>
    {
        public PaginatedCollection<T> Items { get; set; } = new PaginatedCollection<T>();
    }

    public class PopulateListEventArgs : EventArgs
    {
        public PopulateListEventArgs(string search, int pageIndex, int pageSize)
        {
            Search = search;
            PageIndex = pageIndex;
            PageSize = pageSize;
        }

        public string Search { get; }
        public int PageIndex { get; }
        public int PageSize { get; }
    }

    /// <summary>
    /// The handler's task gives the page: a Task of Paginated of T.
    /// </summary>
    public delegate Task PopulateListEventHandler(object sender, PopulateListEventArgs args);

    /// <summary>
    /// A list whose pages come from the PopulateList handler.
    /// </summary>
    public class CRUDListViewModel<T> : BaseItemsViewModel<T>
    {
        public event PopulateListEventHandler PopulateList;

        public async Task Populate()
        {
            using (BeginUpdate())
            {
                Items.LoadItems = async (search, pageIndex, pageSize) =>
                {
                    var task = PopulateList?.Invoke(this, new PopulateListEventArgs(search, pageIndex, pageSize));
                    if (task == null)
                        return null;
                    await task;
                    return (task as Task<Paginated<T>>)?.Result;
                };
                await Items.Load();
            }
        }
    }

    public class MenuItem : BaseViewModel<MenuItem>
    {
        public string Title { get; set; }
        public string Icon { get; set; }
        public string Info { get; set; }
        public ICommand Command { get; set; }

        private int count = 0;
        public int Count
        {
            get { return count; }
            set { SetProperty(ref count, value); }
        }
    }

    public class PrimaryMenuItem : MenuItem
    {
    }

    public class SecondaryMenuItem : MenuItem
    {
    }
}
