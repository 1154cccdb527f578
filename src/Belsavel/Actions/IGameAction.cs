/*
 * An action that can be run and later reverted.
 */
namespace Belsavel.Actions
{
	public interface IGameAction
	{
		void Execute();
		void Undo();
	}
}
