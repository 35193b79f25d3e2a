/*
 * Registers a family member under the signed-in user with a two-step form. The constructor loads
 * the stored user and shows that user's profile photo. next1btn_Clicked checks the name, email and
 * password fields and, when they pass, swaps them out for the second step: birth date, gender,
 * member type and photo. UploadPictureButton_Clicked stores the picked photo in filePhoto. The
 * date and picker handlers fill labels that finalBtn_Clicked tests for emptiness. finalBtn_Clicked
 * then sends the photo and password as multipart form data, with the other values in the query
 * string.
 */
using Lordalor.Data;
using Lordalor.Infrastructure;
using Newtonsoft.Json;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Lordalor.Pages.FamilyMembers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FamilyMember : ContentPage
    {
        string _fotoByte;
        string _fotoPath;
        string _fotoTipo;
        string _fotoName;
        /// <summary>
        /// Each of the four properties below works the same way: the setter returns early when the
        /// new value equals the old one by ordinal comparison, so OnPropertyChanged fires only on a
        /// real change.
        /// </summary>
        public string fotoByte
        {
            get { return _fotoByte; }
            set
            {
                if (string.Equals(_fotoByte, value, StringComparison.Ordinal))
                    return;
                _fotoByte = value;
                OnPropertyChanged(nameof(fotoByte));
            }
        }
        public string fotoPath
        {
            get { return _fotoPath; }
            set
            {
                if (string.Equals(_fotoPath, value, StringComparison.Ordinal))
                    return;
                _fotoPath = value;
                OnPropertyChanged(nameof(fotoPath));
            }
        }
        public string fotoTipo
        {
            get { return _fotoTipo; }
            set
            {
                if (string.Equals(_fotoTipo, value, StringComparison.Ordinal))
                    return;
                _fotoTipo = value;
                OnPropertyChanged(nameof(fotoTipo));
            }
        }
        public string fotoName
        {
            get { return _fotoName; }
            set
            {
                if (string.Equals(_fotoName, value, StringComparison.Ordinal))
                    return;
                _fotoName = value;
                OnPropertyChanged(nameof(fotoName));
            }
        }
        /// <summary>
        /// The constructor replaces this placeholder with the database user; finalBtn_Clicked sends
        /// its email as emailTitular.
        /// </summary>
        tblUser member = new tblUser();
        public FamilyMember()
        {


            InitializeComponent();
            member = App.UserDatabase.GetUser();
            // The image source is a remote address made by appending the stored profile_photo file
            // name to a fixed base.
            perfil.Source = "https://www.gymportal.example/photos/" + member.profile_photo;
        }
        void OnDateSelected(object sender, DateChangedEventArgs e)
        {
            // The chosen date is not copied here; the label only gets a non-empty marker so
            // finalBtn_Clicked counts the birth date as set, and the real value is read from
            // fechaNacEntry at submit time.
            nacimientoValor.Text = "1";
        }
        async void ProfilePicture_Clicked(object sender, System.EventArgs e)
        {

            await this.Navigation.PopModalAsync(true);
        }
        MediaFile _fotoFile;
        private async void UploadPictureButton_Clicked(object sender, System.EventArgs e)
        {
            if (!CrossMedia.Current.IsPickPhotoSupported)
            {
                await DisplayAlert("Photos Not Supported", ":( Permission not granted to photos.", "OK");
                return;
            }
            // The button is hidden while the picker is open and shown again if the user cancels
            // (null result), so they can retry.
            this.UploadPictureButton.IsVisible = false;
            filePhoto = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
            {
                PhotoSize = PhotoSize.Small
            });


            if (filePhoto == null)
            {
                this.UploadPictureButton.IsVisible = true;
                return;
            }
            _fotoFile = filePhoto;
            // Splits on both separators so Windows and Unix paths work, e.g.
            // "/storage/DCIM/IMG_01.jpg" gives "IMG_01.jpg".
            fotoName = filePhoto.Path.Split('\\').LastOrDefault().Split('/').LastOrDefault();
            // Takes the text after the last dot, e.g. "IMG_01.jpg" gives "jpg"; a name without a
            // dot yields the whole name.
            fotoTipo = fotoName.Split('\\').LastOrDefault().Split('.').LastOrDefault();
            // The factory calls GetStream on each load, so every image load reads a fresh stream
            // from the picked file.
            Image1.Source = ImageSource.FromStream(() =>
            {
                return filePhoto.GetStream();
            });
            // Shows the preview and its OK control; btnOk_Clicked hides them again but leaves
            // filePhoto set, so the photo still counts at submit.
            stkOk.IsVisible = true;
            stackPhoto.IsVisible = true;
        }

        /// <summary>
        /// Holds the picked photo; finalBtn_Clicked requires it to be non-null and reads its bytes
        /// and path.
        /// </summary>
        MediaFile filePhoto;
        private void btnOk_Clicked(object sender, EventArgs e)
        {
            stackPhoto.IsVisible = false;
            stkOk.IsVisible = false;
        }



        /// <summary>
        /// Copies from the stream's current position to its end into memory; the caller keeps
        /// ownership and disposes the input.
        /// </summary>
        public static byte[] ReadFully(Stream input)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                input.CopyTo(ms);
                return ms.ToArray();
            }
        }

        static string EscapeQueryValue(string value)
        {
            return Uri.EscapeDataString(value ?? string.Empty);
        }

        private async void finalBtn_Clicked(object sender, EventArgs e)
        {
            using HttpClient client = new HttpClient();
            using var multiContent = new MultipartFormDataContent();
            // Each flag turns true only when its check passes; all four must be true before
            // anything is sent.
            bool birthDateOk = false;
            bool genderOk = false;
            bool memberTypeOk = false;
            bool photoOk = false;
            // Only an exact empty string counts as missing; a null Text is not equal to "" and so
            // passes as filled.
            if (nacimientoValor.Text == "")
            {
                frameNacimiento.BorderColor = Color.Red;
            }
            else
            {
                frameNacimiento.BorderColor = Color.Green;
                birthDateOk = true;
            }
            if (genderLabel.Text == "")
            {
                genderFrame.BorderColor = Color.Red;
            }
            else
            {

                genderFrame.BorderColor = Color.Green;
                genderOk = true;
            }

            if (memberTypeLabel.Text == "")
            {
                memberTypeFrame.BorderColor = Color.Red;
            }
            else
            {

                memberTypeFrame.BorderColor = Color.Green;
                memberTypeOk = true;
            }
            // The photo is checked through filePhoto rather than a label, and a missing photo is
            // flagged by turning the upload button's text red.
            if (filePhoto != null)
            {
                photoOk = true;
            }
            else
            {
                UploadPictureButton.TextColor = Color.Red;
            }

            if (birthDateOk && genderOk && memberTypeOk && photoOk)
            {
                try
                {
                    byte[] imageBytes;
                    // The stream is disposed right after its bytes are copied.
                    using (var photoStream = filePhoto.GetStream())
                        imageBytes = ReadFully(photoStream);

                    // In a custom format "/" becomes the current culture's date separator, so 3
                    // March 2010 gives "03/03/2010" where that separator is "/"; the value is
                    // added to the query unescaped.
                    string dateUser = fechaNacEntry.Date.ToString("MM/dd/yyyy");
                    // Gender and minor are appended without escaping; a null SelectedItem leaves
                    // an empty value.
                    var query = "email=" + EscapeQueryValue(emailEntry.Text)
                                + "&emailTitular=" + EscapeQueryValue(member.email)
                                + "&name=" + EscapeQueryValue(nameEntry.Text)
                                + "&lastname=" + EscapeQueryValue(lastnameEntry.Text)
                                + "&gender=" + picker.SelectedItem?.ToString()
                                + "&birthdate=" + dateUser
                                + "&minor=" + pickerMT.SelectedItem?.ToString();
                    // string.Format fills any {0} placeholder in the combined address with an
                    // empty string.
                    var uri = new Uri(string.Format(Json.Constants.API_RegistraFamilyMember + query, string.Empty));
                    // The field name and file name are wrapped in quotes by hand, and the file
                    // name sent is the photo's full path.
                    multiContent.Add(new ByteArrayContent(imageBytes), "\"profile_photo\"", "\"" + filePhoto.Path + "\"");
                    // The password goes in the form body rather than the query string; a null
                    // entry is sent as empty.
                    multiContent.Add(new StringContent(passwordEntry.Text ?? string.Empty), "password");


                    var response = await client.PostAsync(uri, multiContent);


                    var jsonResult = await response.Content.ReadAsStringAsync();

                    // The success and failure branches both end on the news feed page; only the
                    // alert text differs.
                    if (response.IsSuccessStatusCode)
                    {
                        await DisplayAlert("Registration", " New Subscription OK", "OK");
                        await Navigation.PushModalAsync(new Lordalor.Pages.NewsFeed.NewsFeedPage(), true);
                    }
                    else
                    {
                        await DisplayAlert("Ups Error", "No Subscription ", "OK");
                        await Navigation.PushModalAsync(new Lordalor.Pages.NewsFeed.NewsFeedPage(), true);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception here, from reading the photo, building the URI or the request,
                    // is shown as its message, and the login page opens.
                    await DisplayAlert("Photo", ex.Message, "OK");
                    await Navigation.PushModalAsync(new Lordalor.Pages.Login.LoginPage(), true);
                }
            }
                else
                    {
                        await DisplayAlert("Wrong Data", "Error: Check  Red zone !", "OK");
                    }


            }

        private async void next1btn_Clicked(object sender, EventArgs e)
        {

            var email = emailEntry.Text;
            var email1 = email1Entry.Text;
            var regex = @"^(?("")("".+?(?<!\\)""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
                @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$";
            var regexPhone = new Regex(@"[0-9]{10}$");
            bool emailOk = false;
            bool email1Ok = false;
            bool emailValid = false;
            bool email1Valid = false;
            bool passwordOk = false;
            bool password1Ok = false;
            bool nameOk = false;
            bool lastnameOk = false;
            if (emailEntry.Text == "")
            {
                emailEntry.PlaceholderColor = Color.Red;
            }
            else
            {
                emailEntry.PlaceholderColor = Color.Green;
                emailOk = true;
            }
            if (email1Entry.Text == "")
            {
                email1Entry.PlaceholderColor = Color.Red;
            }
            else
            {
                email1Entry.PlaceholderColor = Color.Green;
                email1Ok = true;
            }
            // Regex.IsMatch throws on null input, so this step relies on the entry text not being
            // null; an empty string simply fails the pattern.
            if (Regex.IsMatch(email, regex))
            {
                emailEntry.TextColor = Color.Green;
                emailValid = true;
            }
            else
            {
                emailEntry.PlaceholderColor = Color.Red;
                emailEntry.TextColor = Color.Red;
            }
            if (Regex.IsMatch(email1, regex))
            {
                email1Entry.TextColor = Color.Green;
                email1Valid = true;
            }
            else
            {
                email1Entry.TextColor = Color.Red;
            }
            if (passwordEntry.Text == "")
            {
                passwordEntry.PlaceholderColor = Color.Red;
                passwordEntry.TextColor = Color.Red;
            }
            else
            {
                passwordEntry.TextColor = Color.Green;
                passwordOk = true;
            }
            if (password1Entry.Text == "")
            {
                password1Entry.PlaceholderColor = Color.Red;
            }
            else
            {
                password1Entry.TextColor = Color.Green;
                password1Ok = true;
            }
            if (nameEntry.Text == "")
            {
                nameEntry.PlaceholderColor = Color.Red;
            }
            else
            {
                nameEntry.TextColor = Color.Green;
                nameOk = true;
            }
            if (lastnameEntry.Text == "")
            {
                lastnameEntry.PlaceholderColor = Color.Red;
            }
            else
            {
                lastnameEntry.TextColor = Color.Green;
                lastnameOk = true;
            }
            // A mismatch clears emailOk, which forces the failure branch below, so the user sees
            // this alert and then the "Wrong Data" alert.
            if (emailEntry.Text != email1Entry.Text || passwordEntry.Text != password1Entry.Text)
            {
                await DisplayAlert("Email or Password", "Error: Data don't match try again", "OK");
                emailOk = false;
            }
            if (emailOk && email1Ok && emailValid && email1Valid && passwordOk && password1Ok && nameOk && lastnameOk)
            {
                // Moves to the second step: the first-step frames and next1btn are hidden and the
                // controls that finalBtn_Clicked checks are shown.
                frameName.IsVisible = false;
                frameLastname.IsVisible = false;
                frameEmail.IsVisible = false;
                frameEmail1.IsVisible = false;
                framePassword.IsVisible = false;
                framePassword1.IsVisible = false;
                next1btn.IsVisible = false;
                nacimientoLabel1.IsVisible = true;
                frameNacimiento.IsVisible = true;
                genderFrame.IsVisible = true;
                UploadPictureButton.IsVisible = true;
                memberTypeFrame.IsVisible = true;
                finalBtn.IsVisible = true;
            }
            else
            {
                await DisplayAlert("Wrong Data", "Error: Check  Red zone !", "OK");
            }

        }

       
        void OnPickerSelectedIndexChanged(object sender, EventArgs e)
        {
            var pickerSelected = sender as Picker;
            // Copies the chosen item's text into genderLabel, which finalBtn_Clicked tests for
            // emptiness; the value sent is read from picker.SelectedItem instead.
            genderLabel.Text = pickerSelected.Items[pickerSelected.SelectedIndex];
        }
        void pickerMT_SelectedIndexChanged(object sender, EventArgs e)
        {
            var pickerSelected = sender as Picker;
            // Same pattern for member type: memberTypeLabel marks the choice as made, while the
            // value sent as "minor" comes from pickerMT.SelectedItem.
            memberTypeLabel.Text = pickerSelected.Items[pickerSelected.SelectedIndex];
        }
    }
}
