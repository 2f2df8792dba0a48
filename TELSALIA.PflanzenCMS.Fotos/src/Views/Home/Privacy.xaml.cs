/*
 * Code-behind for a Xamarin.Forms page whose content comes only from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TELSALIA.PflanzenCMS.Fotos.Views.Home
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Privacy : ContentPage
    {
        public Privacy()
        {
            // Builds the controls declared in the XAML.
            InitializeComponent();
        }
    }
}
