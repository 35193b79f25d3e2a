/*
 * Lets the signed-in user write a post with optional photo and send it to a web API. The
 * constructor loads the stored user and shows their profile picture from a remote URL. Picking a
 * photo copies the typed text into a preview panel, then picks a small photo, records its file
 * name and extension, and shows it. Sending builds a multipart form that holds the photo bytes
 * when the preview has an image. It passes user id, post type and text in the query string, then
 * opens the news feed modally.
 */
using Lordalor.Data;
using Lordalor.Json;
using Lordalor.ViewModels.NewsFeed;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using Lordalor.Pages.Profile;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Lordalor.Pages.NewsFeed;


namespace Lordalor.Pages.Post
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PostPage : ContentPage
    {
        /// <summary>
        /// Each of these setters raises OnPropertyChanged only when the new value differs
        /// ordinally, so bindings refresh only on a real change.
        /// </summary>
        public string fotoByte { get { return _fotoByte; } set { if (string.Equals(_fotoByte, value, StringComparison.Ordinal)) { return; } _fotoByte = value; OnPropertyChanged(); } }
        public string fotoPath { get { return _fotoPath; } set { if (string.Equals(_fotoPath, value, StringComparison.Ordinal)) { return; } _fotoPath = value; OnPropertyChanged(); } }
        public string fotoTipo { get { return _fotoTipo; } set { if (string.Equals(_fotoTipo, value, StringComparison.Ordinal)) { return; } _fotoTipo = value; OnPropertyChanged(); } }
        public string fotoName { get { return _fotoName; } set { if (string.Equals(_fotoName, value, StringComparison.Ordinal)) { return; } _fotoName = value; OnPropertyChanged(); } }
        private tblUser member = new tblUser();
        private string _fotoByte;
        private string _fotoPath;
        private string _fotoTipo;
        private string _fotoName;
        private MediaFile _fotoFile;
        private MediaFile filePhoto;

        public PostPage()
        {
            InitializeComponent();
            // The user loaded from the local database replaces the initial empty instance, and its
            // profile_photo value becomes the last segment of the picture URL.
            member = App.UserDatabase.GetUser();
            perfil.Source = $"https://media.example/photos/{member.profile_photo}";


        }


        private async void Fotoadd_Clicked(object sender, EventArgs e)
        {
            textoV1.Text = comment1.Text;
            postV1.IsVisible = true;
            if (!(CrossMedia.Current.IsPickPhotoSupported))
            {
                await DisplayAlert("Photos Not Supported", ":( Permission not granted to photos.", "OK");
                return;

            }
            fotoadd.IsVisible = false;
            filePhoto = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
            {
                PhotoSize = PhotoSize.Small

            });

            // If the pick is cancelled, the text preview stays visible with no image and the add
            // button comes back, so another photo can be picked.
            if (filePhoto == null)
            {
                fotoadd.IsVisible = true;
                return;
            }

            _fotoFile = filePhoto;
            // Splitting on backslash, then on slash, keeps the last segment for either separator;
            // for example "/storage/pics/cat.jpg" gives fotoName "cat.jpg" and then fotoTipo
            // "jpg". A name with no dot becomes its own fotoTipo.
            fotoName = filePhoto.Path.Split('\\').LastOrDefault().Split('/').LastOrDefault();
            fotoTipo = fotoName.Split('\\').LastOrDefault().Split('.').LastOrDefault();

            // The factory calls GetStream each time the image loads, reading whatever filePhoto
            // holds at that moment.
            imageV1.Source = ImageSource.FromStream(() =>
            {
                return filePhoto.GetStream();

            });

        }
        public async void Enviar_Clicked(object sender, EventArgs e)
        {
            HttpClient client = new HttpClient();
            MultipartFormDataContent form = new MultipartFormDataContent();
            char TyPost_id = '1';
            try
            {
                // The photo part is added only when the preview has a source, and it is read fully
                // into memory from filePhoto.
                if (imageV1.Source != null)
                {
                    byte[] buffer;
                    using (var photoStream = filePhoto.GetStream())
                        buffer = ReadFully(photoStream);
                    // Both the part name and the file name (the full device path) are wrapped in
                    // literal quotes.
                    form.Add(new ByteArrayContent(buffer), "\"profile_photo\"", "\"" + filePhoto.Path + "\"");
                }
              
                // A null text becomes empty, and the text is escaped, so "hi there" is sent as
                // "hi%20there"; the post type is always '1'.
                string url = "user_id=" + member.user_id + "&TyPost_id=" + TyPost_id + "&texto=" + Uri.EscapeDataString(comment1.Text ?? string.Empty);
                Uri uri = new Uri(string.Format(Constants.API_PostP + url, string.Empty));
                HttpResponseMessage response = await client.PostAsync(uri, form);
                var register = await response.Content.ReadAsStringAsync();
                // On both success and failure the news feed is pushed modally after the alert.
                if (response.IsSuccessStatusCode)
                {
                    
                    await DisplayAlert("NewFeed", " New Post OK", "OK");
                    await Navigation.PushModalAsync(new NewsFeedPage());
                }
                else
                {
                    await DisplayAlert("Ups Error", "No Post register ", "OK");
                    await Navigation.PushModalAsync(new NewsFeedPage());
                }


            }
            catch (Exception d)
            {
                await DisplayAlert("Photo", d.Message, "OK");
            }



        }
        /// <summary>
        /// Copies from the stream's current position to its end; the caller keeps ownership and
        /// disposes the input.
        /// </summary>
        public static byte[] ReadFully(Stream input)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                input.CopyTo(ms);
                return ms.ToArray();
            }
        }
        private async void ProfilePicture_Clicked(object sender, EventArgs e)
        {

            await Navigation.PushModalAsync(new ProfilePage());


        }
    }

}
