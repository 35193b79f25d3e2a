/*
 * Modal page that loads a policy document into a web view and shows the stored user's profile
 * photo; tapping the photo closes the modal and animates the close.
 */
using Lordalor.Data;
using ImageCircle.Forms.Plugin.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Lordalor.Pages.Terms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TermsPage : ContentPage
    {
        public TermsPage()
        {
            InitializeComponent();
            Wview.Source = "https://www.gymportal.example/files/PrivacyPolicy.pdf";
            // The profile_photo field is read directly, so a stored user must exist before this
            // page opens.
            tblUser user = App.UserDatabase.GetUser();
            perfil.Source = "https://www.gymportal.example/photos/" + user.profile_photo;
        }

        private async void ProfilePicture_Clicked(object sender, System.EventArgs e)
        {
            await Navigation.PopModalAsync(true);
        }
    }
}
