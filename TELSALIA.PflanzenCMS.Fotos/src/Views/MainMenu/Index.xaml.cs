/*
 * Menu page whose list runs the tapped menu item's command, then clears the selection so the list
 * is ready for the next tap.
 */
using TELSALIA.Core.Forms.Classes;
using TELSALIA.Core.Forms.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MenuItem = TELSALIA.Core.Forms.ViewModels.MenuItem;

namespace TELSALIA.PflanzenCMS.Fotos.Views.MainMenu
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Index : ContentPage
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public Index()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handles the ListView ItemSelected event
        /// </summary>
        private void listView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection below raises this event again with a null item, so this
            // return stops that second pass.
            if (e.SelectedItem == null) return;

            (e.SelectedItem as MenuItem).Command.Execute(null);

            // The event fires only when the selection changes, so clearing it lets the same item
            // be tapped again.
            listView.SelectedItem = null;
        }

    }
}
