/*
 * On each reload, TableViewBase reads the count, then the size and the cell for each index in
 * ascending order.
 */
using UnityEngine;

namespace Belsavel.UI
{
	public interface ITableViewDataSource
	{
		int GetNumberOfCellsForTableView( TableViewBase tableView );

		Vector2 GetSizeForCellInTableView( TableViewBase tableView, int index );

		GameObject GetCellForIndexInTableView( TableViewBase tableView, int index );
	}
}
