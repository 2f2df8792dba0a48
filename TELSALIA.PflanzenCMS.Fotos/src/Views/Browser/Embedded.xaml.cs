/*
 * Creates the page from its XAML, compiled when the app is built; there is no other logic here.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TELSALIA.PflanzenCMS.Fotos.Views.Browser
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Embedded : ContentPage
    {
        public Embedded()
        {
            InitializeComponent();
        }
    }
}
