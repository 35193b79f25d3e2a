// Stand-in for the Android host's Mono.Android: outside an Android build the resource ids keep the
// values they were generated with, so there is nothing to update.
namespace Android.Runtime
{
	public static class ResourceIdManager
	{
		public static void UpdateIdValues()
		{
		}
	}
}
