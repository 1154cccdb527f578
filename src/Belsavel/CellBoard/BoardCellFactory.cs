/*
 * Forwards cell creation and ground edit requests to the BoardManager given to its constructor,
 * which a static Instance property lets other code share.
 */
using UnityEngine;


namespace Belsavel.CellBoard
{
public class BoardCellFactory
{
	BoardManager _boardManager;
	
	public BoardCellFactory (BoardManager bm)
	{
		_boardManager = bm;
	}

	public static BoardCellFactory Instance { get; set; }
	
	public void CreateCell(int itemId, System.Action<Cell> creationCallback)
	{
		_boardManager.CreateCell(itemId, creationCallback);
	}

	public void CreateCellAtPosition(int itemId, Vector3 position, System.Action<Cell> creationCallback)
	{
		// The callback fires only when the manager returns a cell, so on failure the caller hears
		// nothing.
		var cell = _boardManager.CreateCell (itemId, position, default(Quaternion));
		if (cell != null) {
			creationCallback (cell);
		}
	}
	
	public void CreateOffBoardCell(int itemId, System.Action<Cell> creationCallback)
	{
		CreateCell (itemId, 
			delegate(Cell cell) 
			{
				// Passing true keeps the cell's world position while it is reparented, before the
				// caller's callback runs.
				cell.transform.SetParent (_boardManager.transform, true);
				creationCallback(cell);
			}
		);
	}

	public void EnterGroundEditModeWithId(int itemId)
	{
		_boardManager.EnterGroundEditMode (itemId);
	}

}

}
