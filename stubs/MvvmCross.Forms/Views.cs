// Stand-in for MvvmCross.Forms' pages and page presenter (the MvvmCross.Forms package is not served here).
using System;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using Xamarin.Forms;

namespace MvvmCross.Forms.Views
{
	public class MvxContentPage : ContentPage
	{
		IMvxViewModel _viewModel;

		public IMvxViewModel ViewModel
		{
			get => _viewModel;
			set
			{
				_viewModel = value;
				BindingContext = value;
			}
		}

		protected virtual Type ViewModelType => null;

		/// <summary>A page that the app created with new gets its view model when it first appears.</summary>
		protected override async void OnAppearing()
		{
			base.OnAppearing();
			if (ViewModel != null || ViewModelType == null)
				return;
			var viewModel = (IMvxViewModel)Mvx.IoCProvider.Resolve(ViewModelType);
			ViewModel = viewModel;
			await viewModel.Initialize();
		}
	}

	public class MvxContentPage<TViewModel> : MvxContentPage where TViewModel : class, IMvxViewModel
	{
		public new TViewModel ViewModel
		{
			get => (TViewModel)base.ViewModel;
			set => base.ViewModel = value;
		}

		protected override Type ViewModelType => typeof(TViewModel);
	}
}

namespace MvvmCross.Forms.Presenters
{
	using MvvmCross.Forms.Views;

	/// <summary>
	/// Finds a view model's page by name (NewsFeedViewModel: NewsFeedPage) in the view model's assembly,
	/// builds the view model through the IoC, initializes it and shows the page: the first page becomes
	/// the root of the app's NavigationPage; later ones are pushed on top of what is shown.
	/// </summary>
	public class MvxFormsPagePresenter : IMvxViewPresenter
	{
		readonly Application _application;

		public MvxFormsPagePresenter(Application application)
		{
			_application = application;
		}

		public async Task Show(Type viewModelType)
		{
			var pageName = viewModelType.Name.Substring(0, viewModelType.Name.Length - "ViewModel".Length) + "Page";
			var pageType = viewModelType.Assembly.GetTypes()
				.First(t => t.Name == pageName && typeof(Page).IsAssignableFrom(t));
			var page = (Page)Activator.CreateInstance(pageType);
			var viewModel = (IMvxViewModel)Mvx.IoCProvider.Resolve(viewModelType);
			if (page is MvxContentPage mvxPage)
				mvxPage.ViewModel = viewModel;
			else
				page.BindingContext = viewModel;

			var navigation = _application.MainPage?.Navigation;
			if (!(_application.MainPage is NavigationPage))
				_application.MainPage = new NavigationPage(page);
			else if (navigation.ModalStack.Count > 0)
				await navigation.PushModalAsync(page);
			else
				await navigation.PushAsync(page);
			await viewModel.Initialize();
		}

		public async Task Close(IMvxViewModel viewModel)
		{
			var navigation = _application.MainPage.Navigation;
			if (navigation.ModalStack.LastOrDefault()?.BindingContext == viewModel)
				await navigation.PopModalAsync();
			else
			{
				var page = navigation.NavigationStack.LastOrDefault(p => p.BindingContext == viewModel);
				if (page == navigation.NavigationStack.LastOrDefault())
					await navigation.PopAsync();
				else if (page != null)
					navigation.RemovePage(page);
			}
		}
	}
}
