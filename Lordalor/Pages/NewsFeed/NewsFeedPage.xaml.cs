/*
 * Shows a news feed for the user stored on the device. The constructor loads that user from
 * App.UserDatabase and points the profile image at a fixed photo host plus the user's
 * profile_photo. cargaPosts checks the connection, asks App.JsonManager for posts and binds them
 * to PostView1, or shows an alert instead. The tap handlers open ProfilePage or PostPage modally.
 */
using Lordalor.Domain.Users;
using Lordalor.Infrastructure.Conexion;
using System;
using System.Collections.Generic;
using System.Net.Http;
using Lordalor.Data;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Lordalor.Pages.Post;
using Rg.Plugins.Popup.Services;
using Lordalor.Pages.Profile;
using Lordalor.ViewModels.NewsFeed;
using MvvmCross.Forms.Views;
using ImageCircle.Forms.Plugin.Abstractions;

namespace Lordalor.Pages.NewsFeed
{
    public partial class NewsFeedPage : MvxContentPage<NewsFeedViewModel>
    {
        tblUser member = new tblUser();
        readonly ObservableCollection<JsonModelPost> jsonModelPosts = new ObservableCollection<JsonModelPost>();
        public ObservableCollection<JsonModelPost> JsonModelPosts
        {
            get { return jsonModelPosts; }
        }
        public NewsFeedPage()
        {
            InitializeComponent();
            // The user is read here only to build the photo URL; cargaPosts reads it again so it
            // works with whatever user is stored at that moment.
            member = App.UserDatabase.GetUser();
            perfil.Source = "https://www.media-host.example/photos/" + member.profile_photo;
        }
        async void cargaPosts()
        {
            List<JsonModelPost> posts = new List<JsonModelPost>();
            member = App.UserDatabase.GetUser();
            if (member.contract_id != "")
            {
                try
                {
                    // With no connection the API is never called, and an alert is shown instead.
                    if (ValidaConexion.ValidaInternet())
                    {
                        posts = await App.JsonManager.API_ListaPost();

                        if (posts.Count > 0)
                        {
                            // Each successful load replaces the list's source with the new list,
                            // not the JsonModelPosts collection.
                            PostView1.ItemsSource = posts;
                        }
                        else
                            await DisplayAlert("Uh oh MP1.0", "No Family members", "OK");
                    }
                    else
                        await DisplayAlert("Uh oh MP2.0", "Error internet connection", "OK");
                }
                catch (Exception e)
                {
                    // Any exception from the connectivity check or the API call ends here, so it
                    // never escapes the async void method.
                    await DisplayAlert("Error", e.Message, "OK");
                }

            }

        }
        async void ProfilePicture_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new ProfilePage());
        }
        async void Qr_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new ProfilePage());
            // The profile page is pushed first, so the QR popup opens on top of it.
            await PopupNavigation.PushAsync(new QrPopup());
        }
        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new PostPage());
        }
        async void Post_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new PostPage());
        }
    }
}
