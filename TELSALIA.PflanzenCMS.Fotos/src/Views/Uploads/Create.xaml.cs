/*
 * Builds a content page whose layout comes entirely from its XAML, compiled ahead of time.
 */
using TELSALIA.Core.Forms.Controls;
using TELSALIA.PflanzenCMS.Fotos.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TELSALIA.PflanzenCMS.Fotos.Views.Uploads
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Create : ContentPage
	{
		public Create()
		{
			InitializeComponent();
		}
	}
}
