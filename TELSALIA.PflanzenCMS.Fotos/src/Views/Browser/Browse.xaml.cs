/*
 * The constructor only loads this page's layout from its XAML, which is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TELSALIA.PflanzenCMS.Fotos.Views.Browser
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Browse : ContentPage
    {
        public Browse()
        {
            InitializeComponent();
        }
    }
}
