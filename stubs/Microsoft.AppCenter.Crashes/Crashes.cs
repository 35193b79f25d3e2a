// Stand-in for Microsoft.AppCenter.Crashes (not served here): the app only imports its namespace.
namespace Microsoft.AppCenter.Crashes
{
	public static class Crashes
	{
	}
}
