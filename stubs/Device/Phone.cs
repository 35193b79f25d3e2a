// The phone stand-in: starts the app as the phone would (Xamarin.Forms' platform, MvvmCross's
// start), prints the current screen as text with its touchable elements numbered, and carries
// out commands: tap N | tap N.i | type N text | pick N i | date N yyyy-mm-dd | back | quit.
// While a dialog is open the next line answers it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using MvvmCross;
using MvvmCross.Forms.Presenters;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Internals;
using ZXing.Net.Mobile.Forms;

namespace Lordalor.Device
{
	public class Phone : IDisposable
	{
		readonly MainThread _mainThread = new MainThread();
		readonly System.Threading.SynchronizationContext _before = System.Threading.SynchronizationContext.Current;
		readonly List<object> _dialogs = new List<object>();
		readonly List<string> _notes = new List<string>();
		readonly List<object> _touchables = new List<object>();
		PhoneNavigation _navigation;
		Page _shown;

		public static void Main(string[] args)
		{
			using var phone = new Phone();
			phone.Start();
			Console.WriteLine(phone.Screen());
			string line;
			while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
				Console.WriteLine(phone.Do(line));
		}

		public Application App { get; private set; }

		/// <summary>The page on top: the last modal page, else the navigation page's current page.</summary>
		public Page CurrentPage => _navigation.ModalStack.LastOrDefault() ?? (App.MainPage as NavigationPage)?.CurrentPage ?? App.MainPage;

		public void Start()
		{
			System.Threading.SynchronizationContext.SetSynchronizationContext(_mainThread);
			Xamarin.Forms.Device.PlatformServices = new PhonePlatformServices(_mainThread);
			Xamarin.Forms.Device.SetIdiom(TargetIdiom.Phone);
			DependencyService.Register<ISystemResourcesProvider, PhoneSystemResources>();
			MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (_, args) => _dialogs.Add(args));
			MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (_, args) => _dialogs.Add(args));
			MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (_, args) => _dialogs.Add(args));
			Xamarin.Essentials.Browser.Opened += OnBrowserOpened;
			_mainThread.Failed += OnFailed;

			Mvx.Initialize();
			App = new App();
			_navigation = new PhoneNavigation(App);
			App.NavigationProxy.Inner = _navigation;
			var presenter = new MvxFormsPagePresenter(App);
			Mvx.IoCProvider.RegisterSingleton<IMvxViewPresenter>(presenter);
			Mvx.IoCProvider.RegisterSingleton<IMvxNavigationService>(new MvxNavigationService(presenter));
			new MvxApp().Initialize();
			_mainThread.Post(_ => Mvx.IoCProvider.Resolve<IMvxAppStart>().Start(), null);
			Settle();
		}

		public void Dispose()
		{
			MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
			MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
			MessagingCenter.Unsubscribe<Page, PromptArguments>(this, Page.PromptSignalName);
			Xamarin.Essentials.Browser.Opened -= OnBrowserOpened;
			_mainThread.Stop();
			System.Threading.SynchronizationContext.SetSynchronizationContext(_before);
		}

		/// <summary>Carries out one command line, lets the app settle and returns the new screen.</summary>
		public string Do(string line)
		{
			_mainThread.Post(_ => Run(line.Trim()), null);
			Settle();
			return Screen();
		}

		void OnBrowserOpened(Uri uri) => _notes.Add($"(the browser opens {uri})");

		void OnFailed(Exception e)
		{
			_notes.Add($"(the app failed: {e.GetBaseException().GetType().Name}: {e.GetBaseException().Message})");
			Console.Error.WriteLine(e);
		}

		/// <summary>Runs the app until it waits on the user; a page that comes on top is shown and appears.</summary>
		void Settle()
		{
			while (true)
			{
				_mainThread.Settle(() => _dialogs.Count > 0);
				var page = CurrentPage;
				if (page == null || page == _shown)
					return;
				_shown?.SendDisappearing();
				_shown = page;
				foreach (var shown in new[] { App.MainPage, page })
					typeof(VisualElement).GetProperty(nameof(VisualElement.IsPlatformEnabled)).SetValue(shown, true);
				page.SendAppearing();
			}
		}

		void Run(string line)
		{
			if (_dialogs.Count > 0)
			{
				Answer(_dialogs[0], line);
				_dialogs.RemoveAt(0);
				return;
			}
			var words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				return;
			if (words[0] == "back")
			{
				Back();
				return;
			}
			if (words.Length < 2)
			{
				_notes.Add($"(unknown command: {line})");
				return;
			}
			var number = words[1].Split('.');
			var index = int.Parse(number[0]);
			if (index < 0 || index >= _touchables.Count)
			{
				_notes.Add($"(nothing is numbered {words[1]})");
				return;
			}
			var target = _touchables[index];
			var rest = words.Length > 2 ? words[2] : "";
			switch (words[0])
			{
				case "tap" when number.Length > 1:
					TapItem(target, int.Parse(number[1]));
					break;
				case "tap":
					Tap((View)target);
					break;
				// Sets the whole text at once, so TextChanged fires a single time and Completed
				// never fires, unlike typing on a device, which changes the text key by key.
				case "type":
					((InputView)target).Text = rest;
					break;
				case "pick":
					((Picker)target).SelectedIndex = int.Parse(rest);
					break;
				case "date":
					((DatePicker)target).Date = DateTime.ParseExact(rest, "yyyy-MM-dd", CultureInfo.InvariantCulture);
					break;
				default:
					_notes.Add($"(unknown command: {line})");
					break;
			}
		}

		/// <summary>
		/// Pops directly without calling the page's OnBackButtonPressed, unlike the Android back
		/// button in Xamarin.Forms, which lets the page cancel the pop; with one page left it does
		/// nothing rather than leaving the app.
		/// </summary>
		void Back()
		{
			if (_navigation.ModalStack.Count > 0)
				_navigation.PopModalAsync();
			else if (App.MainPage is NavigationPage navigationPage && navigationPage.Navigation.NavigationStack.Count > 1)
				navigationPage.PopAsync();
		}

		void Tap(View view)
		{
			if (!view.IsEnabled)
			{
				_notes.Add("(that is disabled)");
				return;
			}
			// Raises Clicked and the tap recognizers directly, without the Pressed and Released
			// events a real touch raises around Clicked.
			if (view is Button button)
				button.SendClicked();
			foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>())
				tap.SendTapped(view);
		}

		void TapItem(object target, int item)
		{
			switch (target)
			{
				// Only sets SelectedItem, so ItemSelected fires but ItemTapped does not, unlike a
				// real row tap, which raises both; picking the item already selected raises
				// nothing.
				case ListView list:
					list.SelectedItem = Items(list.ItemsSource)[item];
					break;
				case CollectionView collection:
					collection.SelectedItem = Items(collection.ItemsSource)[item];
					break;
				case Map map:
					map.SendPinClicked(map.Pins[item]);
					break;
			}
		}

		static void Answer(object dialog, string answer)
		{
			switch (dialog)
			{
				case AlertArguments alert:
					alert.SetResult(alert.Cancel == null || answer == "1" || string.Equals(answer, alert.Accept, StringComparison.OrdinalIgnoreCase));
					break;
				case ActionSheetArguments sheet:
					var buttons = SheetButtons(sheet);
					sheet.SetResult(int.TryParse(answer, out var n) && n >= 1 && n <= buttons.Count
						? buttons[n - 1]
						: buttons.FirstOrDefault(b => string.Equals(b, answer, StringComparison.OrdinalIgnoreCase)) ?? sheet.Cancel);
					break;
				case PromptArguments prompt:
					prompt.SetResult(answer);
					break;
			}
		}

		static List<string> SheetButtons(ActionSheetArguments sheet)
			=> sheet.Buttons.Concat(new[] { sheet.Destruction, sheet.Cancel }).Where(b => b != null).ToList();

		/// <summary>The current screen: the page's name, then each visible element, touchable ones numbered.</summary>
		public string Screen()
		{
			var text = new StringBuilder();
			foreach (var note in _notes)
				text.AppendLine(note);
			_notes.Clear();
			_touchables.Clear();
			var page = CurrentPage;
			text.AppendLine($"== {page?.GetType().Name}");
			if (page != null)
			{
				var names = page.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
					.Where(f => typeof(Element).IsAssignableFrom(f.FieldType))
					.Select(f => (element: f.GetValue(page), name: f.Name)).Where(f => f.element != null)
					.GroupBy(f => f.element).ToDictionary(g => g.Key, g => g.First().name);
				foreach (var line in Describe(page, names))
					text.AppendLine(line);
			}
			if (_dialogs.Count > 0)
				text.Append(DescribeDialog(_dialogs[0]));
			return text.ToString().TrimEnd();
		}

		static string DescribeDialog(object dialog) => dialog switch
		{
			AlertArguments alert => $"-- alert \"{alert.Title}\": {alert.Message}\n   " + string.Join("  ", new[] { alert.Accept, alert.Cancel }.Where(b => b != null).Select((b, i) => $"[{i + 1}] {b}")),
			ActionSheetArguments sheet => $"-- action sheet \"{sheet.Title}\"\n   " + string.Join("  ", SheetButtons(sheet).Select((b, i) => $"[{i + 1}] {b}")),
			PromptArguments prompt => $"-- prompt \"{prompt.Title}\": {prompt.Message} (type the answer)",
			_ => ""
		};

		int Number(object touchable)
		{
			_touchables.Add(touchable);
			return _touchables.Count - 1;
		}

		IEnumerable<string> Describe(Element element, IReadOnlyDictionary<object, string> names)
		{
			if (element is VisualElement visual && !visual.IsVisible)
				yield break;
			var tappable = element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();
			switch (element)
			{
				case Label label:
					var text = label.Text ?? label.FormattedText?.ToString();
					if (label.Parent is Frame frame && frame.BackgroundColor != Color.Default)
						text += $" (on {ColorName(frame.BackgroundColor)})";
					if (tappable)
						yield return $"[{Number(label)}] {text}";
					else if (!string.IsNullOrEmpty(text))
						yield return text;
					yield break;
				case Entry entry:
					names.TryGetValue(entry, out var name);
					var shown = entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text;
					yield return $"[{Number(entry)}] entry {name} \"{entry.Placeholder}\": {shown}";
					yield break;
				case Button button:
					yield return $"[{Number(button)}] button \"{button.Text}\"" + (string.IsNullOrEmpty(button.Text) ? $" {SourceName(button.ImageSource)}" : "")
						+ (button.IsEnabled ? "" : " (disabled)");
					yield break;
				case Picker picker:
					var items = string.Join(", ", picker.Items.Select((item, i) => $"{i}: {item}"));
					var selected = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "none";
					yield return $"[{Number(picker)}] picker \"{picker.Title}\" [{items}] selected: {selected}";
					yield break;
				case DatePicker datePicker:
					yield return $"[{Number(datePicker)}] date {datePicker.Date:yyyy-MM-dd}";
					yield break;
				case ListView list:
					var listNumber = Number(list);
					yield return $"[{listNumber}] list";
					var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
					for (var i = 0; i < cells.Count; i++)
						yield return $"  [{listNumber}.{i}] " + string.Join(" | ", cells[i] is ViewCell cell ? Describe(cell.View, names) : new[] { cells[i].ToString() });
					yield break;
				case CollectionView collection:
					var collectionNumber = Number(collection);
					yield return $"[{collectionNumber}] list";
					var itemIndex = 0;
					foreach (var item in Items(collection.ItemsSource))
					{
						var template = collection.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, collection) : collection.ItemTemplate;
						var content = (View)template.CreateContent();
						content.BindingContext = item;
						content.Parent = collection;
						yield return $"  [{collectionNumber}.{itemIndex++}] " + string.Join(" | ", Describe(content, names));
					}
					yield break;
				case Map map:
					var mapNumber = Number(map);
					yield return $"[{mapNumber}] map";
					for (var i = 0; i < map.Pins.Count; i++)
						yield return $"  [{mapNumber}.{i}] pin {map.Pins[i].Label}" + (map.Pins[i].Icon == null ? "" : $" ({ColorName(map.Pins[i].Icon.Color)})");
					yield break;
				case WebView web:
					yield return $"web {(web.Source as UrlWebViewSource)?.Url}";
					yield break;
				case ZXingBarcodeImageView barcode:
					yield return $"barcode {barcode.BarcodeValue}";
					yield break;
				case Image image:
					names.TryGetValue(image, out var imageName);
					var source = string.Join(" ", new[] { imageName, SourceName(image.Source) }.Where(n => n != null));
					if (tappable)
						yield return $"[{Number(image)}] image {source}";
					else if (image.Source is UriImageSource)
						yield return $"image {source}";
					yield break;
			}
			if (tappable)
				yield return $"[{Number(element)}] {element.GetType().Name}";
			foreach (var child in ((IElementController)element).LogicalChildren.ToList())
				foreach (var line in Describe(child, names))
					yield return line;
		}

		static string SourceName(ImageSource source) => source switch
		{
			UriImageSource uri => uri.Uri.ToString(),
			FileImageSource file => file.File,
			StreamImageSource stream => CapturedName(stream.Stream),
			_ => null
		};

		/// <summary>An embedded image's resource name, as the delegate that reads its stream holds it.</summary>
		static string CapturedName(Delegate reader)
		{
			foreach (var field in reader?.Target?.GetType().GetFields() ?? Array.Empty<FieldInfo>())
			{
				var value = field.GetValue(reader.Target);
				var name = value as string ?? (value is Delegate inner ? CapturedName(inner) : null);
				if (name != null)
					return name;
			}
			return null;
		}

		static IList Items(IEnumerable source) => source?.Cast<object>().ToList() ?? new List<object>();

		static string ColorName(Color color)
		{
			if (color == Color.Default)
				return "default";
			var named = typeof(Color).GetFields(BindingFlags.Public | BindingFlags.Static)
				.FirstOrDefault(f => f.FieldType == typeof(Color) && (Color)f.GetValue(null) == color && f.Name != nameof(Color.Default));
			return named?.Name.ToLowerInvariant() ?? color.ToHex();
		}
	}
}
