// Stands in for the maker's TELSALIA.Core.Forms: the busy indicator and the paged list views.
using System.Linq;
using SELTARIX.Library;
using TELSALIA.Library.Classes;
using Xamarin.Forms;

namespace TELSALIA.Core.Forms.Controls
{
    /// <summary>
    /// Shows that a page is busy: title, optional progress bar and status, and an abort button
    /// while an AbortSignal is given.
    /// </summary>
    public class BusyIndicator : ContentView
    {
        public static readonly BindableProperty ActiveProperty = BindableProperty.Create(nameof(Active), typeof(bool), typeof(BusyIndicator), false);
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(BusyIndicator));
        public static readonly BindableProperty ProgressBarProperty = BindableProperty.Create(nameof(ProgressBar), typeof(bool), typeof(BusyIndicator), false);
        public static readonly BindableProperty ProgressProperty = BindableProperty.Create(nameof(Progress), typeof(double), typeof(BusyIndicator), 0d);
        public static readonly BindableProperty StatusProperty = BindableProperty.Create(nameof(Status), typeof(string), typeof(BusyIndicator));
        public static readonly BindableProperty AbortSignalProperty = BindableProperty.Create(nameof(AbortSignal), typeof(Signal), typeof(BusyIndicator),
            propertyChanged: (bindable, oldValue, newValue) => ((BusyIndicator)bindable).abortButton.IsVisible = newValue != null);

        private readonly Button abortButton = new Button { Text = "Abbrechen", IsVisible = false };

        public BusyIndicator()
        {
            var indicator = new ActivityIndicator();
            indicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding(nameof(Active), source: this));
            var title = new Label();
            title.SetBinding(Label.TextProperty, new Binding(nameof(Title), source: this));
            var progressBar = new Xamarin.Forms.ProgressBar();
            progressBar.SetBinding(IsVisibleProperty, new Binding(nameof(ProgressBar), source: this));
            progressBar.SetBinding(Xamarin.Forms.ProgressBar.ProgressProperty, new Binding(nameof(Progress), source: this));
            var status = new Label();
            status.SetBinding(Label.TextProperty, new Binding(nameof(Status), source: this));
            abortButton.Clicked += (sender, e) => AbortSignal?.Set();
            Content = new StackLayout { Children = { indicator, title, progressBar, status, abortButton } };
        }

        public bool Active { get => (bool)GetValue(ActiveProperty); set => SetValue(ActiveProperty, value); }
        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public bool ProgressBar { get => (bool)GetValue(ProgressBarProperty); set => SetValue(ProgressBarProperty, value); }
        public double Progress { get => (double)GetValue(ProgressProperty); set => SetValue(ProgressProperty, value); }
        public string Status { get => (string)GetValue(StatusProperty); set => SetValue(StatusProperty, value); }
        public Signal AbortSignal { get => (Signal)GetValue(AbortSignalProperty); set => SetValue(AbortSignalProperty, value); }
    }

    /// <summary>
    /// A list over a paginated collection: its search bar's search loads the items, pulling to
    /// refresh reloads them, and the last item appearing loads the next page.
    /// </summary>
    public class ListViewEx : ListView
    {
        public static readonly BindableProperty SearchBarProperty = BindableProperty.Create(nameof(SearchBar), typeof(SearchBar), typeof(ListViewEx),
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                var listView = (ListViewEx)bindable;
                if (oldValue is SearchBar oldSearchBar)
                    oldSearchBar.SearchButtonPressed -= listView.search;
                if (newValue is SearchBar newSearchBar)
                    newSearchBar.SearchButtonPressed += listView.search;
            });

        public ListViewEx()
        {
            Refreshing += async (sender, e) =>
            {
                if (ItemsSource is IPaginatedCollection items)
                    await items.Reload();
                IsRefreshing = false;
            };
            ItemAppearing += async (sender, e) =>
            {
                if (ItemsSource is IPaginatedCollection items && e.Item == ItemsSource.Cast<object>().LastOrDefault())
                    await items.LoadMore();
            };
        }

        public SearchBar SearchBar { get => (SearchBar)GetValue(SearchBarProperty); set => SetValue(SearchBarProperty, value); }

        private async void search(object sender, System.EventArgs e)
        {
            if (ItemsSource is IPaginatedCollection items)
                await items.Load(SearchBar.Text);
        }
    }

    public class CRUDListView : ListViewEx
    {
    }
}
