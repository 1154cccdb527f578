// Stand-in for the Facebook Unity SDK: never logged in, so there is no current access token.
namespace Facebook.Unity
{
	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; private set; }

		public string TokenString { get; private set; }
		public string UserId { get; private set; }
	}
}
