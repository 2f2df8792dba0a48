/*
 * Code-behind for a Xamarin.Forms page whose layout comes entirely from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TELSALIA.PflanzenCMS.Fotos.Views.Pictures
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Details : ContentPage
	{
		#region constructor

		public Details()
		{
			// Builds the XAML-declared controls; without this call the page shows nothing.
			this.InitializeComponent();
		}

		#endregion
	}
}
