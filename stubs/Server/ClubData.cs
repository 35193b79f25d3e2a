// Stand-in for the club's web server: the data it holds, loaded from seed.json and kept in memory
// while it runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Lordalor.Server
{
	public class Member
	{
		public string user_id { get; set; }
		public string name { get; set; }
		public string lastname { get; set; }
		public string email { get; set; }
		public string password { get; set; }
		public string contract_id { get; set; }
		public string member_type { get; set; }
		public string profile_photo { get; set; }
		public string members_register { get; set; }
	}

	public class Contract
	{
		public string contract_id { get; set; }
		public bool paid { get; set; }
	}

	public class FamilyMember
	{
		public string contract_id { get; set; }
		public string name { get; set; }
		public string lastname { get; set; }
		public string email { get; set; }
		public string password { get; set; }
		public string gender { get; set; }
		public string birthdate { get; set; }
		public string minor { get; set; }
		public string foto { get; set; }
	}

	public class Post
	{
		public string user_id { get; set; }
		public string fecha { get; set; }
		public string tipo_post { get; set; }
		public string texto { get; set; }
		public string compartido_con { get; set; }
		public string photo { get; set; }
	}

	public class Location
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public string TimeZone { get; set; }
		public double Latitude { get; set; }
		public double Longitude { get; set; }
	}

	public class Resource
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public string Category { get; set; }
		public int LocationId { get; set; }
		public int Opens { get; set; }
		public int Closes { get; set; }
	}

	public class Reservation
	{
		public int Id { get; set; }
		public string UserId { get; set; }
		public int ResourceId { get; set; }
		public int LocationId { get; set; }
		public DateTimeOffset StartTime { get; set; }
		public DateTimeOffset EndTime { get; set; }
	}

	public class Range
	{
		public DateTimeOffset Min { get; set; }
		public DateTimeOffset Max { get; set; }
	}

	public class ClubData
	{
		public List<Member> members { get; set; } = new();
		public List<Contract> contracts { get; set; } = new();
		public List<FamilyMember> family { get; set; } = new();
		public List<Post> posts { get; set; } = new();
		public List<Location> locations { get; set; } = new();
		public List<Resource> resources { get; set; } = new();
		public List<Reservation> reservations { get; set; } = new();
		public Dictionary<string, byte[]> photos { get; } = new();

		public static ClubData Load(string path) => JsonSerializer.Deserialize<ClubData>(File.ReadAllText(path));

		public Member MemberByEmail(string email)
			=> members.FirstOrDefault(m => string.Equals(m.email, email, StringComparison.OrdinalIgnoreCase));

		public bool Paid(string contractId) => contracts.Any(c => c.contract_id == contractId && c.paid);

		/// <summary>Keeps a sent photo and returns the name it is served under.</summary>
		public string SavePhoto(string fileName, byte[] bytes)
		{
			var name = $"{photos.Count + 1}_{Path.GetFileName(fileName.Trim('"').Replace('\\', '/'))}";
			photos[name] = bytes;
			return name;
		}

		/// <summary>The opening hours of a resource on a date, an hour each, in its location's time zone.</summary>
		public IEnumerable<Range> Slots(Resource resource, DateTime date)
		{
			var zone = TimeZoneInfo.FindSystemTimeZoneById(locations.First(l => l.Id == resource.LocationId).TimeZone);
			for (var hour = resource.Opens; hour < resource.Closes; hour++)
			{
				var local = DateTime.SpecifyKind(date.Date, DateTimeKind.Unspecified).AddHours(hour);
				yield return new Range
				{
					Min = new DateTimeOffset(local, zone.GetUtcOffset(local)),
					Max = new DateTimeOffset(local.AddHours(1), zone.GetUtcOffset(local.AddHours(1)))
				};
			}
		}

		public bool Taken(int resourceId, Range slot)
			=> reservations.Any(r => r.ResourceId == resourceId && r.StartTime < slot.Max && slot.Min < r.EndTime);

		/// <summary>The free hours of each resource of a location on a date.</summary>
		public IEnumerable<object> FreeHours(int locationId, DateTime date)
			=> resources.Where(r => r.LocationId == locationId).Select(r => new
			{
				ResourceId = r.Id,
				AvailableHours = Slots(r, date).Where(s => !Taken(r.Id, s)).ToList()
			});

		/// <summary>Books a slot: refused when it is taken or outside the resource's opening hours.</summary>
		public Reservation Reserve(string userId, int resourceId, DateTimeOffset start, DateTimeOffset end)
		{
			var resource = resources.FirstOrDefault(r => r.Id == resourceId)
				?? throw new InvalidOperationException("Unknown resource");
			var zone = TimeZoneInfo.FindSystemTimeZoneById(locations.First(l => l.Id == resource.LocationId).TimeZone);
			var localDate = TimeZoneInfo.ConvertTime(start, zone).Date;
			var slot = new Range { Min = start, Max = end };
			if (!Slots(resource, localDate).Any(s => s.Min <= start && end <= s.Max && start < end))
				throw new InvalidOperationException($"{resource.Name} is closed at that hour");
			if (Taken(resourceId, slot))
				throw new InvalidOperationException($"{resource.Name} is already booked at that hour");
			var reservation = new Reservation
			{
				Id = reservations.Select(r => r.Id).DefaultIfEmpty(0).Max() + 1,
				UserId = userId,
				ResourceId = resourceId,
				LocationId = resource.LocationId,
				StartTime = start,
				EndTime = end
			};
			reservations.Add(reservation);
			return reservation;
		}
	}
}
