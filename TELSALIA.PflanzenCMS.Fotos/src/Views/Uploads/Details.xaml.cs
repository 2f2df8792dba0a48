/*
 * Code-behind for a Xamarin.Forms page whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TELSALIA.PflanzenCMS.Fotos.Views.Uploads
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Details : ContentPage
	{
		public Details()
		{
            // Builds the XAML-defined content; without this call the page shows nothing.
            InitializeComponent();
        }
	}
}
