// Stand-in for MvvmCross's view model and application types (the MvvmCross package is not served here).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using MvvmCross.IoC;
using MvvmCross.Navigation;

namespace MvvmCross.ViewModels
{
	public interface IMvxViewModel : INotifyPropertyChanged
	{
		Task Initialize();
	}

	public abstract class MvxViewModel : IMvxViewModel
	{
		public event PropertyChangedEventHandler PropertyChanged;

		public virtual Task Initialize() => Task.CompletedTask;

		protected void RaisePropertyChanged<T>(Expression<Func<T>> property)
			=> RaisePropertyChanged(((MemberExpression)property.Body).Member.Name);

		/// <summary>
		/// The event is raised on the calling thread in this stub, whereas MvvmCross view models by
		/// default raise property changes on the main thread.
		/// </summary>
		protected void RaisePropertyChanged(string propertyName)
			=> PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}

	public interface IMvxAppStart
	{
		Task Start();
	}

	public class MvxAppStart<TViewModel> : IMvxAppStart where TViewModel : IMvxViewModel
	{
		public Task Start() => Mvx.IoCProvider.Resolve<IMvxNavigationService>().Navigate<TViewModel>();
	}

	public abstract class MvxApplication
	{
		public virtual void Initialize()
		{
		}

		protected void RegisterAppStart<TViewModel>() where TViewModel : IMvxViewModel
			=> Mvx.IoCProvider.RegisterSingleton<IMvxAppStart>(new MvxAppStart<TViewModel>());

		/// <summary>The concrete classes of the application's own assembly.</summary>
		protected IEnumerable<Type> CreatableTypes()
			=> GetType().Assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && !t.IsGenericTypeDefinition && t.GetConstructors().Any());
	}
}

namespace MvvmCross.Views
{
	using MvvmCross.ViewModels;

	/// <summary>Shows and closes the view of a view model; the platform's presenter implements it.</summary>
	public interface IMvxViewPresenter
	{
		Task Show(Type viewModelType);
		Task Close(IMvxViewModel viewModel);
	}
}

namespace MvvmCross.Navigation
{
	using MvvmCross.ViewModels;
	using MvvmCross.Views;

	public interface IMvxNavigationService
	{
		Task<bool> Navigate<TViewModel>() where TViewModel : IMvxViewModel;
		Task<bool> Close(IMvxViewModel viewModel);
	}

	public class MvxNavigationService : IMvxNavigationService
	{
		readonly IMvxViewPresenter _presenter;

		public MvxNavigationService(IMvxViewPresenter presenter)
		{
			_presenter = presenter;
		}

		public async Task<bool> Navigate<TViewModel>() where TViewModel : IMvxViewModel
		{
			await _presenter.Show(typeof(TViewModel));
			return true;
		}

		public async Task<bool> Close(IMvxViewModel viewModel)
		{
			await _presenter.Close(viewModel);
			return true;
		}
	}
}
