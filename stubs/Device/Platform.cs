// Part of the phone stand-in: what an Android platform gives Xamarin.Forms (platform services,
// system resources) and how it takes over the app's modal navigation: one modal stack for the
// whole app, on which pages pushed from modal pages land too.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Lordalor.Device
{
	class PhonePlatformServices : IPlatformServices
	{
		readonly MainThread _mainThread;

		public PhonePlatformServices(MainThread mainThread)
		{
			_mainThread = mainThread;
		}

		public bool IsInvokeRequired => Environment.CurrentManagedThreadId != _mainThread.ThreadId;

		public string RuntimePlatform => Xamarin.Forms.Device.Android;

		/// <summary>
		/// The theme is always Light in this stub, whereas Xamarin.Forms on Android reports the
		/// device's own light or dark setting.
		/// </summary>
		public OSAppTheme RequestedTheme => OSAppTheme.Light;

		public void BeginInvokeOnMainThread(Action action) => _mainThread.Post(_ => action(), null);

		public Ticker CreateTicker() => new PhoneTicker();

		public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

		public string GetHash(string input) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(input)));

		public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));

		public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
		{
			NamedSize.Micro => 10,
			NamedSize.Small => 14,
			NamedSize.Medium => 17,
			NamedSize.Large => 22,
			NamedSize.Title => 24,
			NamedSize.Subtitle => 16,
			NamedSize.Header => 96,
			NamedSize.Caption => 12,
			_ => 14
		};

		public Color GetNamedColor(string name) => Color.Default;

		public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
			=> await new HttpClient().GetStreamAsync(uri, cancellationToken);

		public IIsolatedStorageFile GetUserStoreForApplication() => new PhoneStorage();

		public void OpenUriAction(Uri uri) => Xamarin.Essentials.Browser.OpenAsync(uri.ToString(), Xamarin.Essentials.BrowserLaunchMode.External);

		public void StartTimer(TimeSpan interval, Func<bool> callback)
		{
			Timer timer = null;
			timer = new Timer(_ => _mainThread.Post(__ =>
			{
				if (!callback())
					timer.Dispose();
			}, null), null, interval, interval);
		}

		public void QuitApplication()
		{
		}

		/// <summary>
		/// Every view measures as zero by zero here, whereas Xamarin.Forms on Android measures the
		/// view's native control against the given width and height constraints.
		/// </summary>
		public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);
	}

	/// <summary>The app's own storage (Forms keeps its image cache there), in the app's data folder.</summary>
	class PhoneStorage : IIsolatedStorageFile
	{
		static string Full(string path) => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "store", path);

		public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

		public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

		public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

		public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

		public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

		public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
			=> Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
	}

	/// <summary>Nothing is drawn, so animations have no frames to tick.</summary>
	class PhoneTicker : Ticker
	{
		/// <summary>
		/// Both timer hooks are empty in this stub, so a started ticker never sends a frame,
		/// whereas the Android ticker fires on each animation frame while it runs.
		/// </summary>
		protected override void EnableTimer()
		{
		}

		protected override void DisableTimer()
		{
		}
	}

	class PhoneSystemResources : ISystemResourcesProvider
	{
		/// <summary>
		/// The dictionary is empty here, whereas the Android provider fills it with the styles that
		/// Device.Styles keys name.
		/// </summary>
		public IResourceDictionary GetSystemResources() => new ResourceDictionary();
	}

	/// <summary>The app's modal stack, as the Android platform keeps it. Pages outside a NavigationPage are on no navigation stack.</summary>
	class PhoneNavigation : INavigation
	{
		readonly Application _application;
		readonly List<Page> _modalStack = new List<Page>();

		public PhoneNavigation(Application application)
		{
			_application = application;
		}

		public IReadOnlyList<Page> ModalStack => _modalStack;

		public IReadOnlyList<Page> NavigationStack => new List<Page>();

		public Task PushModalAsync(Page page) => PushModalAsync(page, true);

		public Task PushModalAsync(Page page, bool animated)
		{
			page.Parent = _application;
			page.NavigationProxy.Inner = this;
			_modalStack.Add(page);
			return Task.CompletedTask;
		}

		public Task<Page> PopModalAsync() => PopModalAsync(true);

		public Task<Page> PopModalAsync(bool animated)
		{
			var page = _modalStack.Last();
			_modalStack.RemoveAt(_modalStack.Count - 1);
			return Task.FromResult(page);
		}

		public void InsertPageBefore(Page page, Page before) => throw NotInNavigationPage();

		public Task<Page> PopAsync() => throw NotInNavigationPage();

		public Task<Page> PopAsync(bool animated) => throw NotInNavigationPage();

		public Task PopToRootAsync() => throw NotInNavigationPage();

		public Task PopToRootAsync(bool animated) => throw NotInNavigationPage();

		public Task PushAsync(Page page) => throw NotInNavigationPage();

		public Task PushAsync(Page page, bool animated) => throw NotInNavigationPage();

		public void RemovePage(Page page) => throw NotInNavigationPage();

		static Exception NotInNavigationPage() => new InvalidOperationException("This page is not in a NavigationPage.");
	}
}
