/*
 * Shows the logged-in member's card with photo, name line and a QR code of contract, email and
 * current time, then asks the API whether the member's payment is current and colours a banner
 * green or red. The constructor sets up an HttpClient with Basic authentication, then starts Init,
 * whose code up to its first await runs before the constructor continues. Both buttons push a
 * fresh news feed page modally.
 */
using System;
using System.Net.Http;
using System.Text;
using Lordalor.Data;
using Lordalor.Infrastructure.Conexion;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;
using ZXing.QrCode.Internal;
using System.Net.Http.Headers;
using Lordalor.Pages;
using System.Net;
using Newtonsoft.Json;
using Microsoft.AppCenter.Crashes;
using Lordalor.Pages.NewsFeed;

namespace Lordalor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QR : ContentPage
    {
        ZXingBarcodeImageView barcode;

        /// <summary>
        /// Init replaces this with the locally stored user, so the empty instance only covers the
        /// moments before that.
        /// </summary>
        tblUser member = new tblUser();

        ValidaConexion objValidaConexion = new ValidaConexion();
        public HttpClient client;
        public QR()
        {
            InitializeComponent();

            // The Basic scheme needs the UTF-8 bytes of username, colon and password,
            // Base64-encoded; both values come from the shared constants.
            string authInfo = Json.Constants.Username + ":" + Json.Constants.Password;
            authInfo = Convert.ToBase64String(Encoding.UTF8.GetBytes(authInfo));
            client = new HttpClient();
            // A response larger than 256000 bytes fails the request, and Init then shows the
            // network alert.
            client.MaxResponseContentBufferSize = 256000;
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", authInfo);

                Init();

            barcode = new ZXingBarcodeImageView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                AutomationId = "zxingBarcodeImageView",
            };

            barcode.BarcodeFormat = ZXing.BarcodeFormat.QR_CODE;
            barcode.BarcodeOptions.Width = 300;
            barcode.BarcodeOptions.Height = 300;
            barcode.BarcodeOptions.Margin = 10;
            barcode.BarcodeValue = "2020/04/30-14:45-92345-OK";
        }

        /// <summary>
        /// Runs from the constructor without being awaited, so the page can appear before the
        /// payment banner is set; a club that does not answer gets the network alert.
        /// </summary>
        async void Init()
        {
            // Asignando datos de usuario logeado
            string date_now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            // The name line below joins first name, last name and contract id with spaces, then
            // adds " - " and the member type.
            member = App.UserDatabase.GetUser();
            profile_photo.Source = "https://www.gym-photos.example/photos/" + member.profile_photo;
            name.Text = member.name + " " + member.lastname + " " + member.contract_id + " - " + member.member_type;

            // The QR value is contract id, email and local time (yyyy-MM-dd HH:mm:ss) joined by
            // "|", so a member with contract 5 and email x gets "5|x|" plus the timestamp, which
            // changes on each load.
            valorinicial.BarcodeValue = member.contract_id + "|" + member.email + "|" + date_now;

            //Validacion Si Hay Cobranza API
            if (ValidaConexion.ValidaInternet())
            {
                string parametros = "contract_id=" + member.contract_id;

                // The contract id goes onto the end of the host and payment path as a query
                // parameter.
                Uri uri = new Uri(string.Format(Json.Constants.Api_Host + Json.Constants.API_Pago + parametros, string.Empty));

                HttpContent httpContent = new StringContent("application/json");
                HttpResponseMessage response;
                try
                {
                    response = await client.PostAsync(uri, httpContent);
                }
                catch (Exception)
                {
                    await DisplayAlert("No Internet data", "Please Check Network", "OK");
                    return;
                }

                // A non-success status leaves the banner unchanged and shows no alert.
                if (response.IsSuccessStatusCode)
                {
                    var pago = await response.Content.ReadAsStringAsync();

                    // Only the exact body "1" counts as paid; any other body, even "1" with
                    // surrounding whitespace, turns the banner red.
                    if (pago == "1")
                    {
                        framePago.BackgroundColor = Color.Green;
                        lblPago.Text = "Welcome to LordaLor";
                    }

                    else
                    {
                        framePago.BackgroundColor = Color.Red;
                        lblPago.Text = "Account :  Offline";
                    }
                }
            }
            else
            {
                await DisplayAlert("No Internet data", "Please Check Network", "OK");
            }
        }

        /// <summary>
        /// This pushes a new modal page instead of closing this one, so each tap stacks another
        /// page.
        /// </summary>
        async void btnExit_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new NewsFeedPage());
        }

        /// <summary>
        /// Navigates exactly as the exit button does.
        /// </summary>
        async void btnBack_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new NewsFeedPage());
        }
    }

}
