// Stand-in for the device part of Xamarin.Essentials: the served package's portable build throws
// for every device call. Preferences live in a file in the app's data folder, as a phone keeps them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
	public class FeatureNotSupportedException : NotSupportedException
	{
		public FeatureNotSupportedException(string message) : base(message)
		{
		}
	}

	public static class Preferences
	{
		static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "xamarinessentials.preferences.json");

		static Dictionary<string, string> Load()
			=> File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();

		public static void Set(string key, string value)
		{
			var values = Load();
			values[key] = value;
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
		}

		public static string Get(string key, string defaultValue)
			=> Load().TryGetValue(key, out var value) ? value : defaultValue;
	}

	public enum BrowserLaunchMode
	{
		SystemPreferred,
		External
	}

	public static class Browser
	{
		/// <summary>Raised with each address opened; the phone shows it.</summary>
		public static event Action<Uri> Opened;

		public static Task<bool> OpenAsync(string uri, BrowserLaunchMode launchMode)
		{
			Opened?.Invoke(new Uri(uri));
			return Task.FromResult(true);
		}
	}

	public enum NetworkAccess
	{
		Unknown,
		None,
		Local,
		ConstrainedInternet,
		Internet
	}

	public static class Connectivity
	{
		/// <summary>Internet, or None when LORDALOR_NETWORK=none.</summary>
		public static NetworkAccess NetworkAccess
			=> Environment.GetEnvironmentVariable("LORDALOR_NETWORK") == "none" ? NetworkAccess.None : NetworkAccess.Internet;
	}

	public class Placemark
	{
		public string Thoroughfare { get; set; }
		public string SubAdminArea { get; set; }
		public string AdminArea { get; set; }
		public string PostalCode { get; set; }
	}

	public static class Geocoding
	{
		/// <summary>This device has no geocoder.</summary>
		public static Task<IEnumerable<Placemark>> GetPlacemarksAsync(double latitude, double longitude)
			=> throw new FeatureNotSupportedException("This device has no geocoder.");
	}
}
