// Stand-in for Rg.Plugins.Popup (not served here): a popup is a page on the app's modal stack.
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
	public class PopupPage : ContentPage
	{
	}
}

namespace Rg.Plugins.Popup.Services
{
	using Rg.Plugins.Popup.Pages;

	public interface IPopupNavigation
	{
		Task PushAsync(PopupPage page, bool animate = true);
		Task PopAsync(bool animate = true);
	}

	public static class PopupNavigation
	{
		public static IPopupNavigation Instance { get; } = new ModalPopupNavigation();

		public static Task PushAsync(PopupPage page, bool animate = true) => Instance.PushAsync(page, animate);

		class ModalPopupNavigation : IPopupNavigation
		{
			static INavigation Navigation => Application.Current.MainPage.Navigation;

			public Task PushAsync(PopupPage page, bool animate = true) => Navigation.PushModalAsync(page, animate);

			public async Task PopAsync(bool animate = true)
			{
				// With no popup on top, this does nothing here, whereas Rg.Plugins.Popup throws
				// when its popup stack is empty.
				if (Navigation.ModalStack.LastOrDefault() is PopupPage)
					await Navigation.PopModalAsync(animate);
			}
		}
	}
}
