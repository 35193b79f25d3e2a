using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Lordalor.Device;
using Lordalor.Json;
using Lordalor.Server;
using Microsoft.AspNetCore.Builder;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Lordalor.Tests
{
	/// <summary>
	/// The club server stand-in on a free port of this machine, the app pointed at it through
	/// LORDALOR_API_HOST, and the app's data folder in a folder of the test run.
	/// </summary>
	public sealed class ClubFixture : IDisposable
	{
		public static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "lordalor-tests-" + Guid.NewGuid().ToString("N"));
		/// <summary>The query string of every request the server got.</summary>
		public static readonly ConcurrentQueue<string> Queries = new ConcurrentQueue<string>();
		readonly WebApplication _server;

		public ClubFixture()
		{
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataFolder);
			_server = ClubServer.Create(new[] { "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning" });
			_server.Use((context, next) =>
			{
				Queries.Enqueue(Uri.UnescapeDataString(context.Request.QueryString.Value));
				return next(context);
			});
			_server.StartAsync().GetAwaiter().GetResult();
			Environment.SetEnvironmentVariable("LORDALOR_API_HOST", _server.Urls.First() + "/");
		}

		public void Dispose()
		{
			_server.StopAsync().GetAwaiter().GetResult();
			Directory.Delete(DataFolder, true);
		}
	}

	[CollectionDefinition("club")]
	public class ClubCollection : ICollectionFixture<ClubFixture>
	{
	}

	/// <summary>Each test starts from the seed data with nobody signed in.</summary>
	[Collection("club")]
	public abstract class PhoneTest : IDisposable
	{
		public const string Photo = "photo.png";
		protected Phone Phone;

		protected PhoneTest()
		{
			ClubServer.Data = ClubData.Load(Path.Combine(AppContext.BaseDirectory, "seed.json"));
			Environment.SetEnvironmentVariable("LORDALOR_NETWORK", null);
			Constants.Api_Host = Environment.GetEnvironmentVariable("LORDALOR_API_HOST");
			App.UserDatabase.BorraTabla();
			File.WriteAllBytes(Photo, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg=="));
		}

		/// <summary>Turns the phone on; the app opens as it does after a tap on its icon.</summary>
		protected string Start()
		{
			Phone?.Dispose();
			Phone = new Phone();
			Phone.Start();
			return Phone.Screen();
		}

		/// <summary>Carries out commands one by one; returns the last screen.</summary>
		protected string Do(params string[] lines)
		{
			var screen = Phone.Screen();
			foreach (var line in lines)
				screen = Phone.Do(line);
			return screen;
		}

		/// <summary>The number the screen gives the element whose text this is: the last number before it on the first numbered line that holds it.</summary>
		protected static string N(string screen, string text)
		{
			var line = screen.Split('\n').First(l => l.TrimStart().StartsWith("[") && l.Contains(text));
			return Regex.Matches(line.Substring(0, line.IndexOf(text)), @"\[(\d+(\.\d+)?)\]").Last().Groups[1].Value;
		}

		/// <summary>Points the app at a port of this machine where nothing answers.</summary>
		protected static void ServerDown()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			Constants.Api_Host = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/";
			listener.Stop();
		}

		protected string Tap(string text) => Do("tap " + N(Phone.Screen(), text));

		protected string SignIn(string email, string password)
		{
			var screen = Phone.Screen();
			Do($"type {N(screen, "UserIDEntry")} {email}", $"type {N(screen, "PasswordEntry")} {password}");
			return Tap("btnLogin");
		}

		public void Dispose() => Phone?.Dispose();
	}
}
