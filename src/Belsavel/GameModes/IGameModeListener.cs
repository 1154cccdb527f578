/*
 * Receives Will and Did callbacks as a GameMode is entered, reentered or left, plus an
 * IsSubscribed flag that the mode sets on enter and clears on leave; the generic form only ties a
 * listener to a mode type.
 */
namespace Belsavel.GameModes
{
	public interface IGameModeListener
	{
		bool IsSubscribed { get; set; }

		void WillEnterGameMode();
		void DidEnterGameMode();
		void WillReenterGameMode();
		void DidReenterGameMode();
		void WillLeaveGameMode();
		void DidLeaveGameMode();
	}

	public interface IGameModeListener<T> : IGameModeListener where T : GameMode
	{
	}
}
