/*
 * Base for scrolling tables that recycle cell objects through a pool keyed by object name.
 * ReloadData moves the current cells into the pool, then asks the data source for each cell, and
 * the data source can take pooled cells back through GetReusableCell. After that it hands the
 * sizes to the subclass's LayoutCells and deactivates any pooled cells left unused. Setting
 * DataSource reloads immediately. ClearTable destroys live and pooled cells before reloading.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Belsavel.UI
{
	public abstract class TableViewBase : MonoBehaviour
	{
		[SerializeField]
		private RectTransform _content;

		private ITableViewDataSource _dataSource;
		private List<GameObject> _cells = new List<GameObject>();
		private Dictionary<string, List<GameObject>> _reusableCells = new Dictionary<string, List<GameObject>>();

		public ITableViewDataSource DataSource
		{
			get { return _dataSource; }
			set
			{
				_dataSource = value;
				ReloadData();
			}
		}

		protected RectTransform Content
		{
			get
			{
				if( _content == null )
				{
					var scrollRect = GetComponent<ScrollRect>();
					// The fallback order is the serialized field, then the ScrollRect's content,
					// then this object's RectTransform. The result is cached, while Viewport is
					// looked up on every call.
					_content = scrollRect != null && scrollRect.content != null ? scrollRect.content : transform as RectTransform;
				}
				return _content;
			}
		}

		protected RectTransform Viewport
		{
			get
			{
				var scrollRect = GetComponent<ScrollRect>();
				if( scrollRect != null && scrollRect.viewport != null )
				{
					return scrollRect.viewport;
				}
				return transform as RectTransform;
			}
		}

		public GameObject GetReusableCell( string cellName )
		{
			List<GameObject> cells;
			// The pool key is the cell's GameObject name, so callers must ask with that exact
			// name.
			if( !_reusableCells.TryGetValue( cellName, out cells ) )
			{
				return null;
			}

			cells.RemoveAll( cell => cell == null );
			if( cells.Count == 0 )
			{
				return null;
			}

			// Takes from the front, so the oldest stored cell is reused first; it is reactivated
			// before being returned.
			var reusableCell = cells[ 0 ];
			cells.RemoveAt( 0 );
			reusableCell.SetActive( true );
			return reusableCell;
		}

		public void ReloadData()
		{
			foreach( var cell in _cells )
			{
				StoreCellForReuse( cell );
			}
			_cells.Clear();

			if( _dataSource == null )
			{
				return;
			}

			int cellCount = _dataSource.GetNumberOfCellsForTableView( this );
			var sizes = new Vector2[ cellCount ];
			for( int i = 0; i < cellCount; i++ )
			{
				sizes[ i ] = _dataSource.GetSizeForCellInTableView( this, i );
				var cell = _dataSource.GetCellForIndexInTableView( this, i );
				if( cell != null )
				{
					cell.transform.SetParent( Content, false );
					cell.SetActive( true );
				}
				// Null cells are kept in the list, so list positions match index positions and the
				// sizes array in LayoutCells.
				_cells.Add( cell );
			}

			LayoutCells( sizes );

			// Cells still left in the pool were not requested this time, so they are hidden. For
			// example, if 5 rows are reloaded as 3, two stay pooled and inactive.
			foreach( var cells in _reusableCells.Values )
			{
				foreach( var unusedCell in cells )
				{
					if( unusedCell != null )
					{
						unusedCell.SetActive( false );
					}
				}
			}
		}

		public void ClearTable()
		{
			foreach( var cell in _cells )
			{
				if( cell != null )
				{
					Destroy( cell );
				}
			}
			_cells.Clear();

			foreach( var cells in _reusableCells.Values )
			{
				foreach( var cell in cells )
				{
					if( cell != null )
					{
						Destroy( cell );
					}
				}
			}
			_reusableCells.Clear();

			ReloadData();
		}

		protected List<GameObject> Cells
		{
			get { return _cells; }
		}

		protected abstract void LayoutCells( Vector2[] sizes );

		private void StoreCellForReuse( GameObject cell )
		{
			if( cell == null )
			{
				return;
			}

			List<GameObject> cells;
			// Storing does not deactivate the cell; ReloadData does that after the data source has
			// had its chance to reuse it.
			if( !_reusableCells.TryGetValue( cell.name, out cells ) )
			{
				cells = new List<GameObject>();
				_reusableCells.Add( cell.name, cells );
			}
			cells.Add( cell );
		}
	}
}
