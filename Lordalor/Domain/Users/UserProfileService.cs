using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace Lordalor.Domain.Users
{
    public class UserProfileService
    {
        /// <summary>
        /// Asks the club again for the signed-in member, at the login address kept under
        /// "UserProfileUrlKey", with the stored member's credentials in the body.
        /// </summary>
        public async Task<JsonModelResponse_Login> ObtenerUsuario()
        {
            var uri = Preferences.Get("UserProfileUrlKey", null);
            var member = App.UserDatabase.GetUser();
            var credentials = new Dictionary<string, string> { { "user_name", member.email }, { "user_password", member.password } };
            var response = await App.JsonManager.client.PostAsync(uri, new FormUrlEncodedContent(credentials));
            var usuarios = JsonConvert.DeserializeObject<List<JsonModelResponse_Login>>(await response.Content.ReadAsStringAsync());
            return usuarios?.FirstOrDefault();
        }
    }
}
