using Lordalor.Data;
using Lordalor.Json;
using Xamarin.Forms;

namespace Lordalor
{
    public class App : Application
    {
        private static JSONManager _jsonManager;

        // One database for the whole app, shared with MvxApp.
        public static UserDatabaseController UserDatabase => MvxApp.UserDatabase;

        public static JSONManager JsonManager => _jsonManager ?? (_jsonManager = new JSONManager());
    }
}
