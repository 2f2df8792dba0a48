/*
 * Code-behind for an uploads list page that passes each tapped row to the view model's selection
 * command and then clears the selection.
 */
using System;
using TELSALIA.Core.Forms.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using TELSALIA.PflanzenCMS.Fotos.ViewModels;

namespace TELSALIA.PflanzenCMS.Fotos.Views.Uploads
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Index : ContentPage
	{
		public Index ()
		{
			InitializeComponent ();
		}

		void listView_ItemSelected(System.Object sender, SelectedItemChangedEventArgs e)
		{
			// Resetting SelectedItem below raises this handler again with a null item, which the
			// null check skips.
			if ((BindingContext as UploadsIndexViewModel).SelectedCommand != null && e.SelectedItem != null)
				(BindingContext as UploadsIndexViewModel).SelectedCommand.Execute(e.SelectedItem);
			
			( sender as ListView).SelectedItem = null;
		}
	}
}
