/*
 * Tests of app start and the login page: the first page with and without a stored member, signing
 * in, empty, wrong and unanswered logins, the forgot-password form and the about button. They
 * drive a fresh phone through PhoneTest's commands, with the local user table emptied before each
 * test.
 */
using Lordalor.Pages.Login;
using Lordalor.Pages.NewsFeed;
using Xamarin.Forms;
using Xunit;

namespace Lordalor.Tests
{
	public class StartAndSignInTests : PhoneTest
	{
		[Fact]
		public void Start_opens_login_without_a_stored_member_and_the_feed_with_one()
		{
			var screen = Start();
			Assert.StartsWith("== LoginPage", screen);
			Assert.Contains("entry UserIDEntry", screen);
			Assert.Contains("Forgot Password?", screen);

			SignIn("ana@lordalor.test", "ana123");

			// A second Start turns the phone on again with the member still stored, so the app
			// skips the login page.
			Assert.StartsWith("== NewsFeedPage", Start());
		}

		[Fact]
		public void Sign_in_stores_the_member_and_opens_the_feed()
		{
			Start();
			var screen = SignIn("ana@lordalor.test", "ana123");

			Assert.IsType<NewsFeedPage>(Phone.CurrentPage);
			Assert.Contains("Great match on court 2 today!", screen);
			Assert.Equal("C-100", App.UserDatabase.GetUser().contract_id);
			// After sign-in, the password must appear neither in the stored preference nor in any
			// query string the server received.
			Assert.DoesNotContain("ana123", Xamarin.Essentials.Preferences.Get("UserProfileUrlKey", ""));
			Assert.DoesNotContain(ClubFixture.Queries, q => q.Contains("ana123"));
		}

		[Fact]
		public void Sign_in_refuses_an_empty_field_and_wrong_data_and_alerts_when_the_club_does_not_answer()
		{
			Start();
			Assert.Contains("Empty DATA ! Try Again", SignIn("ana@lordalor.test", ""));
			Do("OK");

			Assert.Contains("alert \"Wrong data\"", SignIn("ana@lordalor.test", "nope"));
			Do("OK");
			Assert.IsType<LoginPage>(Phone.CurrentPage);
			Assert.Null(App.UserDatabase.GetUser());

			// With nothing answering on the new port, a correct login gives the network alert and
			// the app stays on the login page.
			ServerDown();
			Assert.Contains("alert \"No Internet data\"", SignIn("ana@lordalor.test", "ana123"));
			Assert.StartsWith("== LoginPage", Do("OK"));
		}

		[Fact]
		public void Forgot_password_sends_the_reset_for_equal_emails_and_refuses_others()
		{
			Start();
			Tap("Forgot Password?");
			var screen = Do($"type {N(Phone.Screen(), "emailEntry ")} ana@lordalor.test", $"type {N(Phone.Screen(), "emailEntry1")} ana@lordalor.test");
			screen = Tap("Reset password");
			Assert.Contains("we have sent a password reset link", screen);
			// After a reset is sent, the button is disabled so it cannot be sent twice.
			Assert.Contains("button \"Reset password\" (disabled)", screen);

			Do("back");
			Tap("Forgot Password?");
			Do($"type {N(Phone.Screen(), "emailEntry ")} ana@lordalor.test", $"type {N(Phone.Screen(), "emailEntry1")} bruno@lordalor.test");
			Assert.Contains("Check your data, Email dont check", Tap("Reset password"));
		}

		[Fact]
		public void About_button_opens_the_about_page()
		{
			Start();
			var login = (LoginPage)Phone.CurrentPage;
			// The About button is clicked directly on the page's main thread rather than tapped by
			// its screen number, and an empty command then reads the screen.
			Phone.App.Dispatcher.BeginInvokeOnMainThread(() => login.FindByName<Button>("btnAbout").SendClicked());

			Assert.StartsWith("== About", Do(""));
		}
	}
}
