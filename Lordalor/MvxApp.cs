/*
 * Picks the start screen by whether a stored user exists, then registers services, factories, the
 * user and HttpClient with the MvvmCross IoC container.
 */
using MvvmCross.ViewModels;
using Lordalor.ViewModels.Login;
using MvvmCross.IoC;
using MvvmCross;
using Lordalor.ViewModels.NewsFeed;
using System.Net.Http;
using Lordalor.Infrastructure.Http;
using Lordalor.Services;
using Lordalor.Data;

namespace Lordalor
{
	public class MvxApp : MvxApplication
	{
		private static UserDatabaseController _userDatabase;

		/// <summary>
		/// Created on first access, then shared for the app's lifetime.
		/// </summary>
		public static UserDatabaseController UserDatabase => _userDatabase ?? (_userDatabase = new UserDatabaseController());

		public override void Initialize()
		{
			if (UserDatabase.GetUser() == null)
				RegisterAppStart<LoginViewModel>();
			else
				RegisterAppStart<NewsFeedViewModel>();

			// Types whose names end in "Service" are bound to their interfaces and built fresh on
			// each resolve.
			CreatableTypes()
				.EndingWith("Service")
				.AsInterfaces()
				.RegisterAsDynamic();

			CreatableTypes()
				.EndingWith("Factory")
				.AsInterfaces()
				.RegisterAsDynamic();

			// register the stored user with the IoC container
			Mvx.IoCProvider.RegisterType<tblUser>(() =>
			{
				return App.UserDatabase.GetUser();
			});

			// Each HttpClient resolve is built by the registered IHttpClientFactory.
			Mvx.IoCProvider.RegisterType<HttpClient, IHttpClientFactory>((httpClientFactory) => httpClientFactory.Create());
		}
	}
}
