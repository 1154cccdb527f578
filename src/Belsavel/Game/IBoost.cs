/*
 * A boost as used by BoostController. The item is set when the boost is created, and the slot and
 * board given to AttemptToUse are optional.
 */
using Belsavel.Game.Boosts;

namespace Belsavel.Game
{
	public interface IBoost
	{
		AppItemMessage Item { get; set; }

		string BoostIconName();

		UseMethod GetUseMethod();

		bool AttemptToUse(TileSlot slot = null, AppBoardController boardController = null);
	}
}
