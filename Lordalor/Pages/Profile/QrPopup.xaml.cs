/*
 * Shows a QR code made from the stored user's contract id, email and current time, but only after
 * the server accepts the account. The constructor sets up an HttpClient with Basic authentication
 * and then starts Init without awaiting it. Init hides the code, posts the contract id, and shows
 * the code only when the reply body is exactly "1". Any other successful reply alerts and closes
 * the popup, while no connection or a failed request alerts and leaves the code hidden.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;
using ZXing.Net.Mobile.Forms;
using Rg.Plugins.Popup.Pages;
using Lordalor.Infrastructure.Conexion;
using Lordalor.Json;
using Lordalor.Data;

namespace Lordalor.Pages.Profile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QrPopup : PopupPage
    {
        ZXingBarcodeImageView barcode;
        
        tblUser member = new tblUser();
        public HttpClient client;
        ValidaConexion objValidaConexion = new ValidaConexion();
        public QrPopup()
        {
            InitializeComponent();
            var creds = string.Format("{0}:{1}", Constants.Username, Constants.Password);
            // Basic credentials are the Base64 of the UTF-8 text "username:password".
            var encCreds = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(creds));
            client = new HttpClient();
            // A response larger than this makes PostAsync throw, so the catch below handles it.
            client.MaxResponseContentBufferSize = 256000;
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", encCreds);
            // Init is async void and not awaited, so its errors cannot reach this constructor.
            Init();

            barcode = new ZXingBarcodeImageView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            barcode.AutomationId = "zxingBarcodeImageView";
            barcode.BarcodeFormat = BarcodeFormat.QR_CODE;
            barcode.BarcodeOptions.Width = 300;
            barcode.BarcodeOptions.Height = 300;
            barcode.BarcodeOptions.Margin = 10;
            barcode.BarcodeValue = "2020/04/30-14:45-92345-OK";
        }

        private async void Init()
        {
            string fecha = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            member = App.UserDatabase.GetUser();
            
            valorinicial.IsVisible = false;

            valorinicial.BarcodeValue = member.contract_id + "|" + member.email + "|"+ fecha;
            if (ValidaConexion.ValidaInternet())
            {
                string parametros = "contract_id=" + member.contract_id;
                Uri address = new Uri(string.Format(Constants.Api_Host + Constants.API_Pago + parametros, string.Empty));

                StringContent httpContent = new StringContent("application/json");
                HttpResponseMessage response;
                try
                {
                    response = await client.PostAsync(address, httpContent);
                }
                catch (Exception)
                {
                    // The club did not answer: the code stays hidden, as without internet.
                    await DisplayAlert("No Internet data", "Please Check Network", "OK");
                    return;
                }
                // A non-success status shows nothing and keeps the code hidden.
                if (response.IsSuccessStatusCode)
                {
                    string result = await response.Content.ReadAsStringAsync();
                    // The match is exact, so a reply with quotes or whitespace around the 1 goes
                    // to the else branch.
                    if (result == "1")
                    {
                        valorinicial.IsVisible = true;
                    }
                    else {
                        await DisplayAlert("", "Your account is offline", "OK");
                        // Removes the topmost popup, which is this one if it was pushed last.
                        await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
                    }
                }
            }
            else
            {
                await DisplayAlert("No Internet data", "Please Check Network", "OK");
            }
        }
    }
}
