using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Lordalor.Domain.Users;
using Lordalor.Data;
using Lordalor.Infrastructure.Conexion;

namespace Lordalor.Pages.FamilyMembers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListFamily : ContentPage
    {
        /// <summary>
        /// Loading starts before the header is set. The async method runs synchronously until its
        /// first await, so the user read and the connection check happen here.
        /// </summary>
        public ListFamily()
        {
            InitializeComponent();
            cargaMembers();
            member = App.UserDatabase.GetUser();
            perfil.Source = ("https://www.gymphotos.example/photos/" + member.profile_photo);
        }
        
        private tblUser member = new tblUser();
        private async void cargaMembers()
        {
            HttpClient client = new HttpClient();
            MultipartFormDataContent form = new MultipartFormDataContent();
            member = App.UserDatabase.GetUser();
            
            string contract_id = member.contract_id;
            // An empty contract id skips loading silently, with no alert.
            if (contract_id != "")
            {
                try
                {
                    var resultInternet = ValidaConexion.ValidaInternet();
                    if (Convert.ToBoolean(resultInternet))
                    {
                        List<JsonModelFamily> members = null;
                        members = await App.JsonManager.API_ListaFamilia(contract_id);

                        if (members.Count > 0)
                        {
                            // The anonymous properties foto and name feed {Binding foto} and
                            // {Binding name}, so keep the names in step. "A" plus "B" displays as
                            // "A B".
                            ArtsView.ItemsSource = members.Select(f => new { foto = (f.foto), name = f.name + " " + f.lastname });
                        }
                        else
                        {
                            await DisplayAlert("Uh oh MP1.0", "No Family members", "OK");
                        }
                    }
                    else
                    {
                        await DisplayAlert("Uh oh MP2.0", "Error internet connection", "OK");
                    }
                }
                catch (Exception e)
                {
                    // Every exception in this block ends on the sign-in page, pushed modally.
                    await Navigation.PushModalAsync(new Login.LoginPage());
                }
            }
        }

        async void ProfilePicture_Clicked(object sender, EventArgs e)
        {
            // The profile tap pops this page, so it assumes the page was pushed modally.
            await Navigation.PopModalAsync(true);
        }

        async void Add_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new FamilyMember());
        }
    }
}
