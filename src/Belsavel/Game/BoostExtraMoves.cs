/*
 * Boost that adds the item's bonusAmount moves to the current game as soon as it is used, and is
 * used on purchase.
 */
using Belsavel.Core;
using Belsavel.Game.Boosts;

namespace Belsavel.Game
{
	public class BoostExtraMoves : IBoost
	{
		private AppItemMessage _item;

		public AppItemMessage Item
		{
			get
			{
				return _item;
			}
			set
			{
				_item = value;
			}
		}

		public string BoostIconName()
		{
			return "boost_extra_moves.png";
		}

		public UseMethod GetUseMethod()
		{
			return UseMethod.UseMethodUseOnPurchase;
		}

		/// <summary>
		/// The slot and board are ignored. The item's bonusAmount is cast to int before it is
		/// added, then one boost is removed through the controller, which spends free boosts first.
		/// </summary>
		public bool AttemptToUse(TileSlot slot = null, AppBoardController boardController = null)
		{
			if (_item == null || BoostController.Instance.QuantityOfBoost(this) <= 0)
			{
				return false;
			}

			Singleton<AppGameController>.Instance.AddMovesToGame((int)_item.bonusAmount);

			BoostController.Instance.RemoveSingleBoost(this);

			return true;
		}
	}
}
