/*
 * Provides the number of user expansions and looks up a user expansion by id.
 */
namespace Belsavel.CellBoard
{
	public interface IExpansionFeatureDatasource
	{
		int NumUserExpansions();
		UserExpansionMessage UserExpansion(int expansionId);
	}
}
