// Stand-in for Acr.UserDialogs (not served here). Its dialogs are shown through Xamarin.Forms' own
// DisplayAlert and DisplayActionSheet on the page the app shows on top.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Acr.UserDialogs
{
	public interface IUserDialogs
	{
		void ShowLoading(string title = null);
		void HideLoading();
		Task AlertAsync(string message, string title = null, string okText = null);
		Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null);
		IDisposable ActionSheet(ActionSheetConfig config);
	}

	public static class UserDialogs
	{
		public static IUserDialogs Instance { get; } = new FormsUserDialogs();
	}

	public class ActionSheetOption
	{
		public ActionSheetOption(string text, Action action)
		{
			Text = text;
			Action = action;
		}

		public string Text { get; }
		public Action Action { get; }
	}

	public class ActionSheetConfig
	{
		public ActionSheetOption Cancel { get; set; }
		public List<ActionSheetOption> Options { get; } = new List<ActionSheetOption>();

		public ActionSheetConfig SetCancel(string text = "Cancel", Action action = null)
		{
			Cancel = new ActionSheetOption(text, action);
			return this;
		}

		public ActionSheetConfig Add(string text, Action action = null)
		{
			Options.Add(new ActionSheetOption(text, action));
			return this;
		}
	}

	class FormsUserDialogs : IUserDialogs
	{
		static Page CurrentPage
		{
			get
			{
				var main = Application.Current.MainPage;
				return main.Navigation.ModalStack.LastOrDefault() ?? (main as NavigationPage)?.CurrentPage ?? main;
			}
		}

		// Nothing is drawn here, so the loading indicator has nothing to show.
		public void ShowLoading(string title = null)
		{
		}

		/// <summary>
		/// Does nothing in this stub; Acr.UserDialogs hides the loading dialog that ShowLoading
		/// opened.
		/// </summary>
		public void HideLoading()
		{
		}

		public Task AlertAsync(string message, string title = null, string okText = null)
			=> CurrentPage.DisplayAlert(title ?? "", message, okText ?? "OK");

		public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null)
			=> CurrentPage.DisplayAlert(title ?? "", message, okText ?? "OK", cancelText ?? "Cancel");

		/// <summary>
		/// Returns null in this stub, so a caller cannot dispose the result to close the sheet;
		/// Acr.UserDialogs returns a disposable that dismisses it.
		/// </summary>
		public IDisposable ActionSheet(ActionSheetConfig config)
		{
			Show(config);
			return null;
		}

		async void Show(ActionSheetConfig config)
		{
			var choice = await CurrentPage.DisplayActionSheet(null, config.Cancel?.Text, null,
				config.Options.Select(o => o.Text).ToArray());
			var option = config.Options.FirstOrDefault(o => o.Text == choice)
				?? (choice == config.Cancel?.Text ? config.Cancel : null);
			option?.Action?.Invoke();
		}
	}
}
