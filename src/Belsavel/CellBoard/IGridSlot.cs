/*
 * One grid slot: validity, occupying object, world position and highlight control.
 */
using UnityEngine;

namespace Belsavel.CellBoard
{
	public interface IGridSlot
	{
		bool ContainsObject { get; }
		bool IsValid { get; set; }
		Vector3 TransformPosition { get; }
		IGridObject ObjectInSlot { get; set; }

		void Highlight(Color color);
		void Unhighlight();
	}
}
