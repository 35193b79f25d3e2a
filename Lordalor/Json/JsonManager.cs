using Lordalor.Domain.Users;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Lordalor.Json

{
    public class JSONManager
    {

        public HttpClient client;

        public JSONManager()
        {
            var authData = string.Format("{0}:{1}", Constants.Username, Constants.Password);
            var authHeaderValue = Convert.ToBase64String(Encoding.UTF8.GetBytes(authData));

            client = new HttpClient();
            client.MaxResponseContentBufferSize = 256000;

            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", authHeaderValue);
        }



        /*####################################################################################################
        #####################################################################################################
                        AREA PARA LA LOGICA DEL LOGIN DE USUARIO
        #####################################################################################################
        ####################################################################################################*/

        public async Task<List<JsonModelResponse_Login>> API_Login(String user_name, String user_password)
        {
            List<JsonModelResponse_Login> ItemsJson = new List<JsonModelResponse_Login>();
            try
            {

                //Establece la url; los parametros van en el cuerpo....
                var parametros = new Dictionary<string, string> { { "user_name", user_name ?? string.Empty }, { "user_password", user_password ?? string.Empty } };
                var uri = new Uri(string.Format(Constants.Api_Host + Constants.API_Login, string.Empty));


                var content = new FormUrlEncodedContent(parametros);
                var response = await client.PostAsync(uri, content);

                if (response.IsSuccessStatusCode)
                {
                    var jsonString = await response.Content.ReadAsStringAsync();
                    ItemsJson = JsonConvert.DeserializeObject<List<JsonModelResponse_Login>>(jsonString);


                }
            }
            catch (Exception)
            {
                throw;
            }

            return ItemsJson;

        }



        public async Task<List<JsonModelFamily>> API_ListaFamilia(String contract_id)
        {
            List<JsonModelFamily> ItemsJson = new List<JsonModelFamily>();
            try
            {
                String sUrl = $"contract_id={contract_id}";
                var uri = new Uri(string.Format(Constants.API_ListaFamily + sUrl, string.Empty));

                var content = new StringContent("application/json");
                var response = await client.PostAsync(uri, content);

                if (response.IsSuccessStatusCode)
                {
                    var jsonString = await response.Content.ReadAsStringAsync();
                    ItemsJson = JsonConvert.DeserializeObject<List<JsonModelFamily>>(jsonString);
                }
            }
            catch (Exception)
            {
                throw;
            }
            return ItemsJson;
        }

        public async Task<List<JsonModelPost>> API_ListaPost()
        {
            List<JsonModelPost> ItemsJson = new List<JsonModelPost>();
            try
            {
                String sUrl = "listpost=1";
                var uri = new Uri(string.Format(Constants.API_Post + sUrl, string.Empty));

                var content = new StringContent("application/json");
                var response = await client.PostAsync(uri, content);

                if (response.IsSuccessStatusCode)
                {
                    var jsonString = await response.Content.ReadAsStringAsync();
                    ItemsJson = JsonConvert.DeserializeObject<List<JsonModelPost>>(jsonString);
                }
            }
            catch (Exception)
            {
                throw;
            }
            return ItemsJson;
        }





        /*####################################################################################################
        #####################################################################################################
                     AREA PARA ACTUALIZAR PASSWORD DE USUARIO
        #####################################################################################################
        ####################################################################################################*/

        public async Task<List<JsonModelResponse_Login>> API_Password(String user_name, String user_password)
        {
            List<JsonModelResponse_Login> ItemsJson = new List<JsonModelResponse_Login>();
            try
            {

                //Establece la url; los parametros van en el cuerpo....
                var parametros = new Dictionary<string, string> { { "user_name", user_name ?? string.Empty }, { "user_password", user_password ?? string.Empty } };
                var uri = new Uri(string.Format(Constants.HostCheckHoras + Constants.API_ActualizaPss, string.Empty));


                var content = new FormUrlEncodedContent(parametros);
                var response = await client.PostAsync(uri, content);

                if (response.IsSuccessStatusCode)
                {
                    var jsonString = await response.Content.ReadAsStringAsync();
                    ItemsJson = JsonConvert.DeserializeObject<List<JsonModelResponse_Login>>(jsonString);


                }

            }
            catch (Exception)
            {
                throw;
            }

            return ItemsJson;

        }
    }
}
