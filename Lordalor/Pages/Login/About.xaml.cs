using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Lordalor.Pages.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class About : ContentPage
    {
        public About()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The page is pushed modally from the login page, so the home icon pops it.
        /// </summary>
        private async void Back_Clicked(object sender, System.EventArgs e)
        {
            await Navigation.PopModalAsync(true);
        }
    }
}
