/*
 * Runs the login screen. The constructor builds one HttpClient with a Basic authorization header
 * and pre-fills the email from the locally stored user. The login button posts the entered
 * credentials as a form to the login endpoint. A successful response holding a non-empty JSON list
 * counts as a valid login: its first entry is saved locally with the email and password, and the
 * app navigates to the news feed through MvvmCross. The other buttons open pages modally.
 */
using System;
using Acr.UserDialogs;
using Lordalor.Data;
using Lordalor.Domain.Users;
using Lordalor.Infrastructure.Conexion;
using Lordalor.Json;
using Lordalor.Pages.Login;
using Lordalor.Pages.Terms;
using Lordalor.ViewModels.Login;
using Lordalor.ViewModels.NewsFeed;
using MvvmCross;
using MvvmCross.Forms.Views;
using MvvmCross.Navigation;
using MvvmCross.Views;
using Newtonsoft.Json;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Net;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Lordalor.Pages.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : MvxContentPage<LoginViewModel>
    {
        readonly ValidaConexion objValidaConexion = new ValidaConexion();
        /// <summary>
        /// Created once in the constructor and reused by every login attempt from this page.
        /// </summary>
        readonly HttpClient _client;

        public LoginPage()
        {
            InitializeComponent();
            // The Basic value is the base64 of "username:password"; for example "a:b" becomes
            // "YTpi".
            var authData = string.Format("{0}:{1}", Constants.Username, Constants.Password);
            var authHeaderValue = Convert.ToBase64String(Encoding.UTF8.GetBytes(authData));
            _client = new HttpClient();
            // A response body larger than 256000 bytes makes PostAsync throw, which ends in the
            // network alert below.
            _client.MaxResponseContentBufferSize = 256000;
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", authHeaderValue);

            try
            {
                // Any failure while reading the local user is swallowed, so the fields simply stay
                // empty.
                tblUser storedUser = App.UserDatabase.GetUser();
                if (!string.IsNullOrEmpty(storedUser?.email))
                {
                    UserIDEntry.Text = storedUser.email;
                    // With the email already known, the cursor goes straight to the password
                    // field.
                    PasswordEntry.Focus();
                }
            }
            catch (Exception ex) { }
        }

        async void btnLogin_Clicked(object sender, EventArgs e)
        {
            // Both fields must be non-empty before any network work starts.
            if (string.IsNullOrEmpty(UserIDEntry.Text) || string.IsNullOrEmpty(PasswordEntry.Text))
            {
                await DisplayAlert("ALERT", "Empty DATA ! Try Again", "OK");
            }
            else
            {
                if (ValidaConexion.ValidaInternet())
                {
                    var postData = new System.Collections.Generic.Dictionary<string, string> { { "user_name", UserIDEntry.Text }, { "user_password", PasswordEntry.Text } };

                    // If the combined host and path contain a {0} placeholder, it is filled with
                    // an empty string; otherwise the text is used as is.
                    var uri = new Uri(string.Format(Constants.Api_Host + Constants.API_Login, string.Empty));

                    var form = new FormUrlEncodedContent(postData);

                    UserDialogs.Instance.ShowLoading(); 
                    HttpResponseMessage response;
                    try
                    {
                        response = await _client.PostAsync(uri, form);
                    }
                    catch (Exception)
                    {
                        await DisplayAlert("No Internet data", "Please Check Network", "OK");
                        // Without a response there is nothing to inspect, so the handler stops
                        // here.
                        return;
                    }
                    finally
                    {
                        // Runs on success and on exception alike, so the loading overlay is gone
                        // before any alert shows.
                        UserDialogs.Instance.HideLoading();
                    }

                    if (response.IsSuccessStatusCode)
                    {
                        // Even if the status code is 200, an empty response content means wrong login info.

                        var modelResponse = JsonConvert.DeserializeObject<System.Collections.Generic.List<JsonModelResponse_Login>>(await response.Content.ReadAsStringAsync());
                         
                        if (modelResponse.Count > 0)
                        {
                            Preferences.Set("UserProfileUrlKey", uri.ToString());   
                            // The saved email is what the constructor reads back to pre-fill the
                            // field next time.
                            App.UserDatabase.ActualizarUsuario(UserIDEntry.Text, modelResponse.First(), PasswordEntry.Text); 

                            await Mvx.IoCProvider.Resolve<MvvmCross.Navigation.IMvxNavigationService>().Navigate<NewsFeedViewModel>();
                        }
                        else
                        {
                            await DisplayAlert("Wrong data", "Please Check email & password", "OK");
                        }
                    }
                    else
                    {
                        // Any non-success status is reported the same way as wrong credentials.
                        await DisplayAlert("Wrong data", "Please Check email & password", "OK");
                    }
                }
            }
        }

        async void btnRegister_Clicked(object sender, EventArgs e)
        {
            // The register button opens the ForgotPassword page.
            await Navigation.PushModalAsync(new ForgotPassword());
        }

        async void btnAbout_Clicked(object sender, EventArgs e)
        {
            
            await Navigation.PushModalAsync(new About());
        }

        async void btnTerms_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new TermsPage());
        }
    }
}
