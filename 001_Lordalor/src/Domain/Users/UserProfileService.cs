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
        /// "UserProfileUrlKey".
        /// </summary>
        public async Task<JsonModelResponse_Login> ObtenerUsuario()
        {
            var uri = Preferences.Get("UserProfileUrlKey", null);
            var response = await App.JsonManager.client.PostAsync(uri, new StringContent("application/json"));
            var usuarios = JsonConvert.DeserializeObject<List<JsonModelResponse_Login>>(await response.Content.ReadAsStringAsync());
            return usuarios?.FirstOrDefault();
        }
    }
}
