/*
 * Compiled XAML page that passes each tapped list item to the binding context's SelectedCommand,
 * then clears the selection so the same row can be tapped again.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using TELSALIA.PflanzenCMS.Fotos.ViewModels;
using TELSALIA.Data.CMS;

namespace TELSALIA.PflanzenCMS.Fotos.Views.Currencies
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class Index : ContentPage
  {
    public Index()
    {
      InitializeComponent();
    }

    void listView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
    {
      // Clearing SelectedItem below raises this event again with null, which this check skips.
      if ((BindingContext as UploadsIndexViewModel).SelectedCommand != null
        && e.SelectedItem != null)
        (BindingContext as UploadsIndexViewModel).SelectedCommand.Execute(e.SelectedItem);
      (sender as ListView).SelectedItem = null;
    }
  }
}
