/*
 * Four expansion states with fixed integer values 0 to 3.
 */
namespace Belsavel.CellBoard
{
	public enum ExpansionState
	{
		NOT_STARTED = 0,
		EXPANDING = 1,
		MATURE = 2,
		COMPLETED = 3
	}
}
