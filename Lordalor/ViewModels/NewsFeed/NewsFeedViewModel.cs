/*
 * Backs the news feed screen by filling an observable post list from the API and offering a
 * command that opens reservations. The constructor starts loading without awaiting it, so posts
 * usually arrive after construction. Bound views then see each post as it is appended to the
 * existing collection.
 */
using Acr.UserDialogs;
using MvvmCross.ViewModels;
using MvvmCross.Navigation;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Lordalor.Pages.Reservations;
using Lordalor.Domain.Users;
using Lordalor.Infrastructure.Conexion;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

namespace Lordalor.ViewModels.NewsFeed
{
    public class NewsFeedViewModel : MvxViewModel
    {
        #region navigation
        /// <summary>
        /// Assigned in the constructor and used only by the reservations command.
        /// </summary>
        private IMvxNavigationService _navigationService;

        #endregion

        #region commands
        ICommand reservationsCommand;
        public ICommand ReservationsCommand
        {
            get => reservationsCommand;
            set
            {
                // Skipping an equal value avoids a change notice when the same command is set
                // again.
                if (Equals(reservationsCommand, value))
                {
                    return;
                }
                reservationsCommand = value;
                RaisePropertyChanged(() => ReservationsCommand);
            }
        }

        #endregion
        #region objeto
        private ObservableCollection<JsonModelPost> jsonModelPosts;
        public ObservableCollection<JsonModelPost> JsonModelPosts
        {
            get => jsonModelPosts;
            set
            {
                // Compares through the getter, which returns the same field, so setting the
                // current collection again raises no notice.
                if (Equals(JsonModelPosts, value))
                {
                    return;
                }
                jsonModelPosts = value;
                RaisePropertyChanged(() => JsonModelPosts);
            }
        }
        #endregion
        #region constructor
        public NewsFeedViewModel(IMvxNavigationService navigationService)
        {
            // The collection exists before LoadPosts starts: its request can complete at once,
            // and the posts are then added before the constructor goes on.
            JsonModelPosts = new ObservableCollection<JsonModelPost>();
            // Not awaited, because the method is async void, so an exception outside its try block
            // never reaches this constructor.
            LoadPosts();
            System.Console.WriteLine("hace click");
            _navigationService = navigationService;
        
            ReservationsCommand = new Xamarin.Forms.Command(obj =>
            {
                // The command parameter is ignored; each run navigates once, and the returned task
                // is not awaited.
                _navigationService.Navigate<ReservationsViewModel>();
           
            });

        }
        #endregion

        /// <summary>
        /// Loads posts only when ValidaInternet reports a connection. An API failure is shown, and
        /// the feed stays empty instead of throwing.
        /// </summary>
        async void LoadPosts()
        {
            // Starts empty, so a failed request leaves the count at zero and the loop below adds
            // nothing.
            List<JsonModelPost> objList = new List<JsonModelPost>();
            if (ValidaConexion.ValidaInternet())
            {
                try
                { 
                  objList = await App.JsonManager.API_ListaPost();
                }
                catch (Exception e)
                {
                    await UserDialogs.Instance.AlertAsync(e.Message, "Error");
                }

                // Posts are appended, not swapped in, so anything already in the collection stays
                // ahead of them.
                if (objList.Count() > 0)
                {
                    foreach (JsonModelPost p in objList)
                    {
                        // Each post is copied into a new object rather than added as received.
                        jsonModelPosts.Add(new JsonModelPost
                        {
                            
                            compartido_con = p.compartido_con,
                            fecha = p.fecha,
                            fotoP = p.fotoP,
                            name = p.name,
                            lastname = p.lastname,
                            tipo_post = p.tipo_post,
                            texto = p.texto,
                            photo_name = p.photo_name
                        });
                      
                    }
                }
            }
        }

    }
}
