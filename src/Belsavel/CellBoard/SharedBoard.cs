/*
 * Board specialised on ICellMessage, with itself as the second type argument.
 */
using UnityEngine;

namespace Belsavel.CellBoard
{
	public class SharedBoard : Board<ICellMessage, SharedBoard>
	{
		public SharedBoard() {}
	}
}
