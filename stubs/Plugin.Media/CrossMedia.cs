// Stand-in for Xam.Plugin.Media (not served here). This device has no gallery: picking a photo asks
// for the path of an image file on this machine; an empty answer or cancel is a cancelled pick.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using Xamarin.Forms;

namespace Plugin.Media.Abstractions
{
	public enum PhotoSize
	{
		Small,
		Medium,
		Large,
		Full
	}

	public class PickMediaOptions
	{
		public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
	}

	public class MediaFile
	{
		public MediaFile(string path)
		{
			Path = path;
		}

		public string Path { get; }

		public Stream GetStream() => File.OpenRead(Path);
	}

	public interface IMedia
	{
		bool IsPickPhotoSupported { get; }
		Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
	}
}

namespace Plugin.Media
{
	public static class CrossMedia
	{
		public static IMedia Current { get; } = new PromptMedia();

		class PromptMedia : IMedia
		{
			public bool IsPickPhotoSupported => true;

			public async Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
			{
				var main = Application.Current.MainPage;
				var page = main.Navigation.ModalStack.LastOrDefault() ?? (main as NavigationPage)?.CurrentPage ?? main;
				var path = await page.DisplayPromptAsync("Pick a photo", "Path of an image file");
				return string.IsNullOrWhiteSpace(path) || !File.Exists(path.Trim()) ? null : new MediaFile(path.Trim());
			}
		}
	}
}
