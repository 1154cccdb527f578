using Xunit;

namespace Program.Tests
{
	public class BuildTests
	{
		[Fact]
		public void PlayerStarts()
		{
			Assert.Equal(0, global::Player.Program.Main(new string[0]));
		}
	}
}
