/*
 * Checks that two Android resource ids still hold their generated numbers, after first running the
 * static constructors of Resource and its nested Style class.
 */
using System.Runtime.CompilerServices;
using Lordalor.Droid;
using Xunit;

namespace Lordalor.Tests
{
	public class DroidResourceTests
	{
		[Fact]
		public void Resource_ids_keep_their_generated_values()
		{
			RuntimeHelpers.RunClassConstructor(typeof(Resource).TypeHandle);
			RuntimeHelpers.RunClassConstructor(typeof(Resource.Style).TypeHandle);

			Assert.Equal(2130771968, Resource.Animation.abc_fade_in);
			Assert.Equal(2131165190, Resource.Drawable.abc_ab_share_pack_mtrl_alpha);
		}
	}
}
