/*
 * How a boost is applied. UseOnPurchase makes BoostController.Purchase use it right away.
 */
namespace Belsavel.Game.Boosts
{
	public enum UseMethod
	{
		UseMethodClickAndSelectToUse,
		UseMethodUseOnPurchase
	}
}
