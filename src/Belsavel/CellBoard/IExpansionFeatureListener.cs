/*
 * Asked to start a user expansion by id; returns whether it started.
 */
namespace Belsavel.CellBoard
{
	public interface IExpansionFeatureListener
	{
		bool StartUserExpansion(int expansionId);
	}
}
