/*
 * Shows the signed-in user's profile, built from a user record read once from the local database
 * when the page is created. UpdateView copies that record into the photo, name and membership
 * labels. Tapping the profile opens an action sheet whose entries open other pages, open the
 * privacy PDF, upload a new photo or sign out. The photo upload posts the picked image, fetches
 * the user again, stores it locally and then redraws the page.
 */
using ImageCircle.Forms.Plugin.Abstractions;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Lordalor.Json;
using Plugin.Media;
using Newtonsoft.Json;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Services;
using ZXing;
using ZXing.Net.Mobile.Forms;
using System.Net.Http;
using Lordalor.Domain.Users;
using Lordalor.Data;
using Xamarin.Essentials;

namespace Lordalor.Pages.Profile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePage : ContentPage
    {
        /// <summary>
        /// Cached user record that UpdateView reads; the photo upload replaces it with the record
        /// returned by ActualizarUsuario.
        /// </summary>
        tblUser _member;
        public ProfilePage()
        {
            InitializeComponent ();
            _member = App.UserDatabase.GetUser();

            UpdateView();
        }
        void UpdateView() {
            // The stored value is only a file name, so the full address is the fixed photo folder
            // plus that name.
            ProfileImage.Source = "https://www.gym-portal.example/photos/" + _member.profile_photo;
            UserNameLabel.Text = $"{ _member.name } { _member.lastname }";
            // Any value other than "1", including null or empty, shows the family label.
            membershipLabel.Text = _member.members_register == "1" ? "Individual membership" : "Familiy membership";
        }

        async void Logo_Clicked(object sender, System.EventArgs e)
        {
            // ToList takes a snapshot, so pages can be removed without changing the collection
            // being looped over.
            foreach (var item in Navigation.NavigationStack.ToList())
            {
                Navigation.RemovePage(item);
            }
            await Navigation.PushModalAsync(new NewsFeed.NewsFeedPage());
        }

        void Qr_Clicked(object sender, System.EventArgs e)
        {
            PopupNavigation.PushAsync(new QrPopup());
        }

        void Button_Properties_Clicked(object sender, System.EventArgs e)
        {
        }

        void TapGestureRecognizer_OnTapped(object sender, System.EventArgs e)
        {
            var actionSheet = new ActionSheetConfig()
                .SetCancel("Cancel");

            actionSheet.Add("Edit profile", async () => 
            {
                var filePhoto = await CrossMedia.Current.PickPhotoAsync(new Plugin.Media.Abstractions.PickMediaOptions { PhotoSize = Plugin.Media.Abstractions.PhotoSize.Small });
                // The picker returns null when the user cancels, and then nothing is uploaded or
                // shown.
                if (filePhoto == null)
                    return;

                try
                {
                    UserDialogs.Instance.ShowLoading();

                    var httpClient = new HttpClient();
                    var content = new MultipartFormDataContent();

                    // The photo is copied fully into memory because ByteArrayContent needs a byte
                    // array.
                    var ms = new System.IO.MemoryStream();
                    using (var photoStream = filePhoto.GetStream())
                        await photoStream.CopyToAsync(ms);

                    // Escaping the email keeps characters such as "+" or "@" intact in the query
                    // string.
                    var uri = new Uri(Constants.API_UpdatePhoto + "email=" + Uri.EscapeDataString(_member.email));

                    var fileContent = new ByteArrayContent(ms.ToArray());
                    // The form field and file names are passed with their quotes, so they appear
                    // quoted in the part's Content-Disposition header.
                    content.Add(fileContent, "\"profile_photo\"", "\"" + filePhoto.Path + "\"");

                    var response = await httpClient.PostAsync(uri, content);
                    UserProfileService userService = new UserProfileService();

                    // The user is fetched and saved locally before the status code is checked, so
                    // this also happens when the upload fails.
                    var usuario = await userService.ObtenerUsuario();

                    _member= App.UserDatabase.ActualizarUsuario(_member.email,usuario,_member.password);

                    if (response.IsSuccessStatusCode)
                    {
                        UpdateView();
                    }
                        
                    else
                        await DisplayAlert("Ups Error", "please try again ", "OK");
                }
                catch
                {
                    await DisplayAlert("Ups Error", "please try again ", "OK");
                }
                finally
                {
                    // Runs on success, on a failed status and after an exception, so the loading
                    // indicator is always hidden.
                    UserDialogs.Instance.HideLoading();
                }
            });

            actionSheet.Add("Family members", async () => {
                await Navigation.PushModalAsync(new FamilyMembers.ListFamily());
            });

            actionSheet.Add("Contract", async () => {
                await Navigation.PushModalAsync(new Contract.ContractsPage());
            });

            

            actionSheet.Add("Terms of Service", async () => {
                await Navigation.PushModalAsync(new Terms.TermsPage());
            });

            actionSheet.Add("Privacy Policy", async () => {
                await Browser.OpenAsync("https://www.gym-portal.example/files/PrivacyPolicy.pdf", BrowserLaunchMode.SystemPreferred);
            });

            actionSheet.Add("Sign Out", async () =>
            {
                // As with the logo, the stack is emptied first so the login page is pushed with no
                // other pages behind it.
                foreach (var item in Navigation.NavigationStack.ToList())
                {
                    Navigation.RemovePage(item);
                }
                App.UserDatabase.BorraTabla();
                await Navigation.PushModalAsync(new Login.LoginPage());
            });

            // Only shows the sheet; each entry's lambda runs later, when the user picks it.
            UserDialogs.Instance.ActionSheet(actionSheet);
        }
        
    }
}
