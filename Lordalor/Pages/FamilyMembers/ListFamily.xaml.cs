/*
 * Shows the stored user's profile photo and a list of family members fetched for their contract.
 * The constructor starts the list load without awaiting it, so the photo is set while the fetch
 * may still be running.
 */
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
        public ListFamily()
        {
            InitializeComponent();
            cargaMembers();
            member = App.UserDatabase.GetUser();
            // The image source is a fixed base address with the stored photo file name appended.
            perfil.Source = "https://www.gymphotos.example/photos/" + member.profile_photo;
        }
        
        private tblUser member = new tblUser();
        private async void cargaMembers()
        {
            member = App.UserDatabase.GetUser();
            
            string contract_id = member.contract_id;
            // With an empty contract id nothing is fetched and no alert appears.
            if (contract_id != "")
            {
                try
                {
                    if (ValidaConexion.ValidaInternet())
                    {
                        List<JsonModelFamily> members = await App.JsonManager.API_ListaFamilia(contract_id);

                        if (members.Count > 0)
                        {
                            // Each member becomes an anonymous item with foto and a full name,
                            // e.g. "Ana" and "Ruiz" give "Ana Ruiz".
                            ArtsView.ItemsSource = members.Select(f => new { foto = f.foto, name = f.name + " " + f.lastname });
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
                    // Any exception during the check, fetch or binding opens the login page
                    // modally.
                    await Navigation.PushModalAsync(new Login.LoginPage());
                }
            }
        }

        async void ProfilePicture_Clicked(object sender, EventArgs e)
        {
            // Closes this modal page with animation.
            await Navigation.PopModalAsync(true);
        }

        async void Add_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new FamilyMember());
        }
    }
}
