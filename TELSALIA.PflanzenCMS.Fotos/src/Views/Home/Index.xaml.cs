/*
 * Code-behind for a page that passes each list selection to the bound view model's
 * SelectedCommand, then clears the selection so the same item can be tapped again.
 */
using System;

using Xamarin.Essentials;
using Xamarin.Forms;

using TELSALIA.PflanzenCMS.Fotos.ViewModels;

namespace TELSALIA.PflanzenCMS.Fotos.Views.Home {
    public partial class Index : ContentPage {
        public Index() {
            InitializeComponent();
        }

        private void listView_ItemSelected(Object sender, SelectedItemChangedEventArgs e) {
            // Clearing SelectedItem below raises ItemSelected again with a null item; the null
            // check stops that second event from running the command.
            if ((BindingContext as HomeIndexViewModel).SelectedCommand != null && e.SelectedItem != null) (BindingContext as HomeIndexViewModel).SelectedCommand.Execute(e.SelectedItem);

            (sender as ListView).SelectedItem = null;
        }
    }
}
