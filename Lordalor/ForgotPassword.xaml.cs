/*
 * Runs a password-reset page: when the two email entries match and are non-empty, it posts the
 * escaped email in the query string to the reset endpoint. Only a success status whose body is
 * exactly "OK" counts as success. Any other reply, or an exception, opens the login page modally,
 * as the back and message handlers also do.
 */
using Lordalor.Json;
using System;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Lordalor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgotPassword : ContentPage
    {
        public ForgotPassword()
        {
            InitializeComponent();
        }

        private async void next1btn_Clicked(object sender, EventArgs e)
        {
            using HttpClient client = new HttpClient();
            using MultipartFormDataContent form = new MultipartFormDataContent();
            // Two untouched entries whose Text is null compare equal and pass the empty-string
            // checks, so the escape below falls back to an empty string.
            if (emailEntry.Text == emailEntry1.Text && emailEntry.Text != "" && emailEntry1.Text != "")
            {
                try
                {
                    // The email travels in the URL; the multipart form posted with it stays empty.
                    string dat = "email=" + Uri.EscapeDataString(emailEntry.Text ?? string.Empty) + "&forgotSubmit=1";
                    Uri uri = new Uri(string.Format(Constants.API_RegistraForgot + dat, string.Empty));
                    using var response = await client.PostAsync(uri, form);
                    string respJson = await response.Content.ReadAsStringAsync();
                    if (response.IsSuccessStatusCode && respJson == "OK")
                    {
                        mensajeLabel.Text = "Please check your e-mail, we have sent a password reset link to your registered email ";
                        // Disabling the button stops a second reset request from this page.
                        next1btn.IsEnabled = false;
                    }
                       
                    else
                    {

                        await DisplayAlert("Ups Error", " Try again ", "OK");
                        await Navigation.PushModalAsync(new Pages.Login.LoginPage());
                    }
                }
                 catch(Exception)
                {
                    await Navigation.PushModalAsync(new Pages.Login.LoginPage());
                }

            }
            else
            {
                mensajeLabel.Text = "Check your data, Email dont check";

            }
            // Reached after every branch, including the catch, so the message frame shows even
            // when login has been pushed.
            frameMensaje.IsVisible = true;

        }

        private async void mensajeLabel_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new Pages.Login.LoginPage());
        }

        private async void btnBack_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new Pages.Login.LoginPage());
        }
    }
}
