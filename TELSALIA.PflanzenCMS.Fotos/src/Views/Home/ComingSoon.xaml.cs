/*
 * Content page whose layout comes entirely from its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TELSALIA.PflanzenCMS.Fotos.Views.Home
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ComingSoon : ContentPage
    {
        public ComingSoon()
        {
            // Builds the controls declared in the page's XAML markup.
            InitializeComponent();
        }
    }
}
