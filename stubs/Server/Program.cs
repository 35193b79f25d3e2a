// Stand-in for the club's web server: the PHP endpoints that the app posts to, answered from the
// data in seed.json, with what is posted kept in memory while it runs. Parameters come in the query
// string, passwords in the posted form.
// Start: dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace Lordalor.Server
{
	public static class ClubServer
	{
		public static ClubData Data { get; set; }

		public static void Main(string[] args) => Create(args).Run();

		public static WebApplication Create(string[] args)
		{
			Data = ClubData.Load(Path.Combine(AppContext.BaseDirectory, "seed.json"));
			var builder = WebApplication.CreateBuilder(args);
			builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
			var app = builder.Build();
			var methods = new[] { "GET", "POST" };

			app.MapMethods("/bd_userA.php", methods, async (HttpRequest r) =>
			{
				var form = await Form(r);
				return Login(form["user_name"], form["user_password"]);
			});
			app.MapMethods("/hourlog/actualizapss.php", methods, async (HttpRequest r) =>
			{
				var form = await Form(r);
				var member = Data.MemberByEmail(form["user_name"]);
				if (member != null)
					member.password = form["user_password"];
				return Login(form["user_name"], form["user_password"]);
			});
			app.MapMethods("/userAccountApp.php", methods, (HttpRequest r)
				=> Data.MemberByEmail(r.Query["email"]) != null ? "OK" : "No member has that e-mail");
			app.MapMethods("/listPost.php", methods, (HttpRequest r) => Data.posts.AsEnumerable().Reverse().Select(p =>
			{
				var member = Data.members.FirstOrDefault(m => m.user_id == p.user_id);
				return new
				{
					member?.name,
					member?.lastname,
					p.fecha,
					p.tipo_post,
					p.texto,
					p.compartido_con,
					fotoP = PhotoUrl(r, member?.profile_photo),
					photo_name = PhotoUrl(r, p.photo)
				};
			}));
			app.MapMethods("/postV1.php", methods, async (HttpRequest r) =>
			{
				if (!Data.members.Any(m => m.user_id == r.Query["user_id"]))
					return Results.Text("Unknown member", statusCode: 400);
				Data.posts.Add(new Post
				{
					user_id = r.Query["user_id"],
					tipo_post = r.Query["TyPost_id"],
					texto = r.Query["texto"],
					fecha = DateTime.Now.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture),
					compartido_con = "all",
					photo = await Photo(r)
				});
				return Results.Text("OK");
			});
			app.MapMethods("/updatePhoto.php", methods, async (HttpRequest r) =>
			{
				var member = Data.MemberByEmail(r.Query["email"]);
				var photo = await Photo(r);
				if (member == null || photo == null)
					return Results.Text("A member's e-mail and a photo are needed", statusCode: 400);
				member.profile_photo = photo;
				return Results.Text(photo);
			});
			app.MapMethods("/listFamilyFN.php", methods, (HttpRequest r) => Data.family
				.Where(f => f.contract_id == r.Query["contract_id"])
				.Select(f => new { foto = PhotoUrl(r, f.foto), f.name, f.lastname }));
			app.MapMethods("/memberFamilyFN.php", methods, async (HttpRequest r) =>
			{
				var holder = Data.MemberByEmail(r.Query["emailTitular"]);
				string email = r.Query["email"];
				if (holder == null)
					return Results.Text("Unknown holder", statusCode: 400);
				if (string.IsNullOrWhiteSpace(email) || Data.MemberByEmail(email) != null
					|| Data.family.Any(f => string.Equals(f.email, email, StringComparison.OrdinalIgnoreCase)))
					return Results.Text("That e-mail is already registered", statusCode: 409);
				Data.family.Add(new FamilyMember
				{
					contract_id = holder.contract_id,
					email = email,
					password = (await Form(r))["password"],
					name = r.Query["name"],
					lastname = r.Query["lastname"],
					gender = r.Query["gender"],
					birthdate = r.Query["birthdate"],
					minor = r.Query["minor"],
					foto = await Photo(r)
				});
				return Results.Text("OK");
			});
			app.MapMethods("/paymentOkFN.php", methods, (HttpRequest r) => Data.Paid(r.Query["contract_id"]) ? "1" : "0");
			app.MapGet("/photos/{name}", (string name)
				=> Data.photos.TryGetValue(name, out var bytes) ? Results.File(bytes, "image/" + Path.GetExtension(name).TrimStart('.')) : Results.NotFound());

			app.MapMethods("/reservations/locations.php", methods, () => Data.locations);
			app.MapMethods("/reservations/resources.php", methods, () => Data.resources.Select(x => new { x.Id, x.Name, x.Category, x.LocationId }));
			app.MapMethods("/reservations/myReservations.php", methods, (HttpRequest r)
				=> Data.reservations.Where(x => x.UserId == r.Query["user_id"]));
			app.MapMethods("/reservations/availableHours.php", methods, (HttpRequest r)
				=> Data.FreeHours(int.Parse(r.Query["location_id"]), DateTime.ParseExact(r.Query["date"], "yyyy-MM-dd", CultureInfo.InvariantCulture)));
			app.MapMethods("/reservations/reserve.php", methods, (HttpRequest r) =>
			{
				try
				{
					return Results.Ok(Data.Reserve(r.Query["user_id"], int.Parse(r.Query["resource_id"]),
						DateTimeOffset.Parse(r.Query["start"], CultureInfo.InvariantCulture), DateTimeOffset.Parse(r.Query["end"], CultureInfo.InvariantCulture)));
				}
				catch (InvalidOperationException e)
				{
					return Results.Text(e.Message, statusCode: 409);
				}
			});
			app.MapMethods("/reservations/cancel.php", methods, (HttpRequest r) =>
			{
				var reservation = Data.reservations.FirstOrDefault(x => x.Id.ToString() == r.Query["id"] && x.UserId == r.Query["user_id"]);
				if (reservation == null)
					return Results.Text("No such reservation", statusCode: 404);
				Data.reservations.Remove(reservation);
				return Results.Ok(reservation);
			});
			return app;
		}

		static object Login(string email, string password)
		{
			var member = Data.MemberByEmail(email);
			if (member == null || member.password != password)
				return Array.Empty<object>();
			return new[]
			{
				new
				{
					member.user_id, member.name, member.lastname, member.email, member.contract_id,
					member.member_type, member.profile_photo, member.members_register
				}
			};
		}

		/// <summary>The posted form, where credentials travel; empty when none came.</summary>
		static async Task<IFormCollection> Form(HttpRequest request)
			=> request.HasFormContentType ? await request.ReadFormAsync() : FormCollection.Empty;

		static string PhotoUrl(HttpRequest request, string photo)
			=> string.IsNullOrEmpty(photo) ? null : $"{request.Scheme}://{request.Host}/photos/{photo}";

		/// <summary>The photo sent as the multipart part "profile_photo", kept; null when none came.</summary>
		static async Task<string> Photo(HttpRequest request)
		{
			try
			{
				if (!request.HasFormContentType)
					return null;
				var file = (await request.ReadFormAsync()).Files["profile_photo"];
				if (file == null)
					return null;
				using var bytes = new MemoryStream();
				await file.CopyToAsync(bytes);
				return Data.SavePhoto(file.FileName, bytes.ToArray());
			}
			catch (IOException)
			{
				return null;
			}
			catch (InvalidDataException)
			{
				return null;
			}
		}
	}
}
