/*
 * Code-behind for a page that shows the stored user's profile photo and loads a web page keyed by
 * that user's email into a WebView, showing a loading dialog while it navigates.
 */
using Lordalor.Data;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using Lordalor.Json;
using Xamarin.Forms.Internals;
using Microsoft.AppCenter.Crashes;

namespace Lordalor.Pages.Contract
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContractsPage : ContentPage
    {
        public ContractsPage()
        {
            InitializeComponent();
            // Reads the locally stored user, whose profile_photo and email feed both URLs below.
            tblUser user = App.UserDatabase.GetUser();

            perfil.Source = $"https://www.gymportal.example/photos/{user.profile_photo}";
            // The email is escaped so characters such as + or @ survive in the query string, and a
            // null email becomes an empty parameter.
            Wview.Source = $"https://www.gymportal.example/pad/test1.php?email={Uri.EscapeDataString(user.email ?? string.Empty)}";

            // Each navigation shows the loading indicator and hides it after 4.5 seconds; the
            // Navigated handler hides it as soon as loading ends, so whichever happens first
            // clears it.
            Wview.Navigating += async (sender, args) =>
            {
                UserDialogs.Instance.ShowLoading();
                await Task.Delay(4500);
                UserDialogs.Instance.HideLoading();
            };
            Wview.Navigated += (sender, args) =>
            {
                UserDialogs.Instance.HideLoading();
            };
        }
        /// <summary>
        /// Opens the login page as a new modal on top of this one.
        /// </summary>
        async void btnBack_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new Lordalor.Pages.Login.LoginPage());
        }
        /// <summary>
        /// Closes the topmost modal page with animation.
        /// </summary>
        async void ProfilePicture_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync(true);
        }
    }
}
