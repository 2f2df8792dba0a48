/*
 * Code-behind for a compiled XAML page that passes a selected list item to the view model's
 * selection command, then clears the selection.
 */
using TELSALIA.PflanzenCMS.Fotos.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TELSALIA.PflanzenCMS.Fotos.Views.Articles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Details
    {
        public Details()
        {
            InitializeComponent();
        }

        private void listView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing SelectedItem below fires this handler again with a null item; the null
            // check keeps that second call from running the command.
            if ((BindingContext as ArticleDetailViewModel).SelectedCommand != null && e.SelectedItem != null)
                (BindingContext as ArticleDetailViewModel).SelectedCommand.Execute(e.SelectedItem);

            (sender as ListView).SelectedItem = null;
        }
    }
}
