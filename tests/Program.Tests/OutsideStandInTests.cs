using System.Collections.Generic;
using Soomla.Profile;
using Xunit;

namespace Program.Tests
{
	public class OutsideStandInTests
	{
		[Fact]
		public void BillingCancelsEveryPurchaseUnlessATestApprovesIt()
		{
			List<string> answers = new List<string>();
			System.Action<GooglePurchase> succeeded = p => answers.Add("paid " + p.productId);
			System.Action<string, int> failed = (e, code) => answers.Add("failed " + code);
			GoogleIABManager.purchaseSucceededEvent += succeeded;
			GoogleIABManager.purchaseFailedEvent += failed;
			try
			{
				GoogleIAB.purchaseProduct("gems");
				GoogleIAB.TestApproveNextPurchase();
				GoogleIAB.purchaseProduct("gems");
				GoogleIAB.purchaseProduct("gems");
			}
			finally
			{
				GoogleIABManager.purchaseSucceededEvent -= succeeded;
				GoogleIABManager.purchaseFailedEvent -= failed;
			}
			Assert.Equal(new[] { "failed -1005", "paid gems", "failed -1005" }, answers);
		}

		[Fact]
		public void SoomlaIsNeverLoggedIn()
		{
			string failure = null;
			System.Action<Provider, string, string> onFailed = (p, message, payload) => failure = message;
			ProfileEvents.OnLoginFailed += onFailed;
			SoomlaProfile.Login(Provider.FACEBOOK, string.Empty);
			ProfileEvents.OnLoginFailed -= onFailed;
			Assert.NotNull(failure);
			Assert.False(SoomlaProfile.IsLoggedIn(Provider.FACEBOOK));
			Assert.Null(Facebook.Unity.AccessToken.CurrentAccessToken);
		}

		[Fact]
		public void SimpleJsonReadsAndWritesText()
		{
			SimpleJSON.JSONNode node = SimpleJSON.JSON.Parse("{\"a\": [1, 2.5, \"x\\\"y\"], \"b\": {\"c\": true}, \"d\": null}");
			Assert.Equal(2.5f, node["a"][1].AsFloat);
			Assert.Equal("x\"y", node["a"][2].Value);
			Assert.True(node["b"]["c"].AsBool);
			Assert.True(node["missing"] == null);
			Assert.Equal("{\"a\":[1,2.5,\"x\\\"y\"],\"b\":{\"c\":true},\"d\":null}", node.ToString());
		}
	}
}
