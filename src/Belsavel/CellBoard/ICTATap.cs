/*
 * Contract for objects that respond to a tap through OnCTATap.
 */
namespace Belsavel.CellBoard
{
	public interface ICTATap
	{
		void OnCTATap();
	}
}
