/*
 * Signed-in tests of the member screens: the news feed and its bar, posting, the profile sheet,
 * the QR popup and page, and adding a family member. Each test signs in through SignedIn and then
 * drives the phone with taps and typed commands. Results are checked on the screen text and also
 * directly in the club server's data and the app's local user table. The seed data is reloaded for
 * every test, so changes made here, such as an unpaid contract, do not carry over to other tests.
 */
using System.Linq;
using Lordalor.Pages.Profile;
using Lordalor.Server;
using Xamarin.Forms;
using Xunit;

namespace Lordalor.Tests
{
	public class MemberTests : PhoneTest
	{
		/// <summary>
		/// Defaults to Ana, whose seed contract C-100 is paid and has family members; Bruno is used
		/// where an unpaid contract with no family is needed.
		/// </summary>
		string SignedIn(string email = "ana@lordalor.test", string password = "ana123")
		{
			Start();
			return SignIn(email, password);
		}

		[Fact]
		public void News_feed_lists_the_posts_newest_first_and_its_bar_opens_post_reservations_and_profile()
		{
			var feed = SignedIn();
			Assert.Contains("Ana Lopez | 2026-12-05 18:10 | Great match on court 2 today!", feed);
			// Newest first is checked by position in the screen text: Ana's post must come before
			// the spinning classes post.
			Assert.True(feed.IndexOf("Great match") < feed.IndexOf("spinning classes"));
			Assert.Contains("photos/spinning.jpg", feed);

			Assert.StartsWith("== PostPage", Tap("Navigation.add.png"));
			Do("back");
			Assert.StartsWith("== ReservationsPage", Tap("Navigation.locations0.png"));
			Do("back");
			// Closing the QR popup leaves the profile page underneath, so the popup is shown over
			// the profile and a second back is needed to reach the feed.
			Assert.StartsWith("== QrPopup", Tap("Navigation.qr0.png"));
			Assert.StartsWith("== ProfilePage", Do("back"));
			Do("back");
			Assert.StartsWith("== ProfilePage", Tap("perfil"));
		}

		[Fact]
		public void New_post_with_a_photo_is_posted_and_shown_in_the_feed()
		{
			SignedIn();
			Tap("Navigation.add.png");
			Do($"type {N(Phone.Screen(), "comment1")} Padel on Friday?");
			Tap("plusIcon.png");
			// The first photo prompt gets an empty answer, so the post must still be possible
			// after it; the second prompt gets the full path of the PNG that PhoneTest writes.
			Do("");
			Tap("plusIcon.png");
			Do(System.IO.Path.GetFullPath(Photo));
			Assert.Contains("New Post OK", Tap("send.png"));

			var feed = Do("OK");
			Assert.StartsWith("== NewsFeedPage", feed);
			// Rows of a list are numbered as the list's number, a dot and the row index, so
			// "[1.0]" is the first row of the feed.
			var first = feed.Split('\n').First(l => l.Contains("[1.0]"));
			Assert.Contains("Padel on Friday?", first);
			Assert.Contains("_photo.png", first);
		}

		[Fact]
		public void Profile_shows_the_member_and_its_sheet_edits_the_photo_opens_pages_and_signs_out()
		{
			SignedIn();
			var profile = Tap("perfil");
			Assert.Contains("Ana Lopez", profile);
			Assert.Contains("Familiy membership", profile);

			Assert.Contains("Edit profile", Tap("Ana Lopez"));
			Do("Edit profile", System.IO.Path.GetFullPath(Photo));
			// The new photo is stored under a name ending in "_photo.png" on the server and also
			// in the local user row.
			Assert.EndsWith("_photo.png", ClubServer.Data.MemberByEmail("ana@lordalor.test").profile_photo);
			Assert.EndsWith("_photo.png", App.UserDatabase.GetUser().profile_photo);

			Tap("Ana Lopez");
			Assert.Contains("web https://www.gymportal.example/pad/test1.php?email=ana%40lordalor.test", Do("Contract"));
			Do("back");
			Tap("Ana Lopez");
			Assert.Contains("web https://www.gymportal.example/files/PrivacyPolicy.pdf", Do("Terms of Service"));
			Do("back");
			Tap("Ana Lopez");
			// Unlike Contract and Terms of Service, which open in a web page, Privacy Policy goes
			// through Browser.OpenAsync to a different host. The contract address carries the
			// email with "@" escaped as %40.
			Assert.Contains("the browser opens https://www.gym-portal.example/files/PrivacyPolicy.pdf", Do("Privacy Policy"));

			Tap("Ana Lopez");
			Assert.StartsWith("== LoginPage", Do("Sign Out"));
			Assert.Null(App.UserDatabase.GetUser());
		}

		[Fact]
		public void Qr_popup_shows_the_code_for_a_paid_contract_and_closes_for_an_unpaid_one()
		{
			SignedIn();
			var popup = Tap("Navigation.qr0.png");
			// The code holds the contract id, the email and a timestamp, separated by "|".
			Assert.Matches(@"barcode C-100\|ana@lordalor\.test\|\d{4}-\d\d-\d\d \d\d:\d\d:\d\d", popup);

			Do("back", "back");
			Tap("perfil");
			Tap("Ana Lopez");
			Do("Sign Out");
			SignIn("bruno@lordalor.test", "bruno123");
			popup = Tap("Navigation.qr0.png");
			Assert.DoesNotContain("barcode", popup);
			Assert.Contains("Your account is offline", popup);
			Assert.StartsWith("== ProfilePage", Do("OK"));
		}

		[Fact]
		public void Qr_popup_without_network_or_an_answer_from_the_club_alerts_and_shows_no_code()
		{
			SignedIn();
			// This makes Connectivity report None; PhoneTest resets it before each test, and the
			// second half of the test resets it by hand.
			System.Environment.SetEnvironmentVariable("LORDALOR_NETWORK", "none");
			var popup = Tap("Navigation.qr0.png");
			Assert.Contains("alert \"No Internet data\"", popup);
			Assert.DoesNotContain("barcode", popup);

			System.Environment.SetEnvironmentVariable("LORDALOR_NETWORK", null);
			Do("OK", "back", "back");
			ServerDown();
			popup = Tap("Navigation.qr0.png");
			Assert.Contains("alert \"No Internet data\"", popup);
			Assert.DoesNotContain("barcode", popup);
		}

		[Fact]
		public void Qr_page_shows_a_green_banner_when_paid_a_red_one_when_not_and_alerts_when_the_club_does_not_answer()
		{
			SignedIn();
			// QR is pushed through the app's dispatcher so that it runs on the app's main thread,
			// and the empty command only reads the screen afterwards.
			Phone.App.Dispatcher.BeginInvokeOnMainThread(() => Phone.CurrentPage.Navigation.PushModalAsync(new QR()));
			Assert.Contains("Welcome to LordaLor (on green)", Do(""));

			// Flips the seed contract on the server data itself, so the next QR page asks the club
			// again and gets the unpaid answer.
			ClubServer.Data.contracts.Single(c => c.contract_id == "C-100").paid = false;
			Phone.App.Dispatcher.BeginInvokeOnMainThread(() => Phone.CurrentPage.Navigation.PushModalAsync(new QR()));
			Assert.Contains("Account :  Offline (on red)", Do(""));

			ServerDown();
			Phone.App.Dispatcher.BeginInvokeOnMainThread(() => Phone.CurrentPage.Navigation.PushModalAsync(new QR()));
			Assert.Contains("alert \"No Internet data\"", Do(""));
		}

		[Fact]
		public void Family_members_are_listed_and_a_contract_without_any_alerts()
		{
			SignedIn();
			Tap("perfil");
			Tap("Ana Lopez");
			var family = Do("Family members");
			Assert.Contains("Carla Lopez", family);
			Assert.StartsWith("== FamilyMember", Tap("+"));

			Do("back", "back");
			Tap("Ana Lopez");
			Do("Sign Out");
			SignIn("bruno@lordalor.test", "bruno123");
			Tap("perfil");
			Tap("Bruno Diaz");
			Assert.Contains("No Family members", Do("Family members"));
		}

		/// <summary>
		/// Fills the first step of the family form from Ana's family list. The trailing space in
		/// "emailEntry " makes N match only a line where that name is followed by a space.
		/// </summary>
		string FamilyForm(string email, string confirm, string password, string confirmPassword)
		{
			SignedIn();
			Tap("perfil");
			Tap("Ana Lopez");
			Do("Family members");
			var form = Tap("+");
			return Do($"type {N(form, "nameEntry")} Dani", $"type {N(form, "lastnameEntry")} Lopez",
				$"type {N(form, "emailEntry ")} {email}", $"type {N(form, "email1Entry")} {confirm}",
				$"type {N(form, "passwordEntry")} {password}", $"type {N(form, "password1Entry")} {confirmPassword}");
		}

		[Fact]
		public void Add_family_member_registers_the_member_on_the_holders_contract()
		{
			FamilyForm("dani@lordalor.test", "dani@lordalor.test", "pw1", "pw1");
			var step2 = Tap("Next");
			// The date is typed as 2015-03-02 but stored as "03/02/2015". Pick index 1 gives
			// "Male" and "Minor", as the assertion below shows.
			Do($"date {N(step2, "date")} 2015-03-02", $"pick {N(step2, "Select a gender")} 1", $"pick {N(step2, "Member Typer")} 1");
			Tap("Upload profile photo");
			Do("");
			Tap("Upload profile photo");
			Do(System.IO.Path.GetFullPath(Photo));
			Assert.Contains("New Subscription OK", Tap("Sign up"));

			var dani = ClubServer.Data.family.Single(f => f.email == "dani@lordalor.test");
			Assert.Equal(("C-100", "Male", "Minor", "03/02/2015", "pw1"), (dani.contract_id, dani.gender, dani.minor, dani.birthdate, dani.password));
			// The password reaches the server but must never appear in any query string the server
			// logged.
			Assert.DoesNotContain(ClubFixture.Queries, q => q.Contains("pw1"));
			Assert.EndsWith("_photo.png", dani.foto);
		}

		[Fact]
		public void Add_family_member_checks_names_emails_passwords_and_then_the_second_step()
		{
			var form = FamilyForm("dani@lordalor.test", "dani@lordalor.test", "pw1", "pw2");
			// Mismatched passwords give two alerts in a row: the mismatch, then the red zone
			// notice.
			Assert.Contains("Error: Data don't match try again", Tap("Next"));
			Assert.Contains("Error: Check  Red zone !", Do("OK"));
			// The numbers read from the first form are reused after the alerts, which relies on
			// the form keeping its numbering. Emails without "@" are refused even when both fields
			// match.
			Do("OK", $"type {N(form, "password1Entry")} pw1", $"type {N(form, "emailEntry ")} dani.lordalor", $"type {N(form, "email1Entry")} dani.lordalor");
			Assert.Contains("Error: Check  Red zone !", Tap("Next"));

			Do("OK", $"type {N(form, "emailEntry ")} dani@lordalor.test", $"type {N(form, "email1Entry")} dani@lordalor.test");
			Assert.Contains("button \"Sign up\"", Tap("Next"));
			// The second step is sent without a date, gender or photo, so it is refused and
			// nothing is registered on the server.
			Assert.Contains("Error: Check  Red zone !", Tap("Sign up"));
			Assert.DoesNotContain(ClubServer.Data.family, f => f.email == "dani@lordalor.test");
		}
	}
}
