using System.Collections.Generic;
using UnityEngine;
using Belsavel.Core;

namespace Belsavel.CellBoard
{
	/// <summary>
	/// Singleton to be the central registry for all Cells being displayed on the current board.
	/// </summary>
	public class CellRegistry : BoardFeature
	{
		/// <summary>
		/// The name of the singleton <see cref="UnityEngine.GameObject"/>
		/// </summary>
		const string kSingletonName = "CellRegistry";

		#region Properties
		/// <summary>
		/// The singleton instance.
		/// </summary>
		static CellRegistry _instance;
		/// <summary>
		/// Unique instance of the CellRegistry
		/// </summary>
		/// <value>The instance.</value>
		public static CellRegistry Instance
		{
			get
			{
				// Unity's null check is also true for a destroyed object, so a destroyed registry
				// is looked up or recreated. A new one goes under the "Singletons" GameObject,
				// which is created if absent.
				if (_instance == null)
				{
					_instance = FindObjectOfType<CellRegistry>();

					if (_instance == null)
					{
						// look for parent manager gameobject
						GameObject singletonContainerGameObject = GameObject.Find("Singletons");

						// create if not found
						if (singletonContainerGameObject == null) {
							singletonContainerGameObject = new GameObject("Singletons");
						}

						GameObject go = singletonContainerGameObject.transform.AddChild(kSingletonName);
						_instance = go.AddComponent<CellRegistry>();
					}
				}

				return _instance;
			}
		}

		/// <summary>
		/// READONLY All of the cells loaded.
		/// </summary>
		/// <value>Each cell.</value>
		public IEnumerable<Cell> Cells
		{
			get { return _cells.Values; }
		}

		#endregion

		/// <summary>
		/// Every <see cref="Cell"/> that is currently in the board.
		/// </summary>
		[UnityEngine.SerializeField]
		Dictionary<ulong, Cell> _cells = new Dictionary<ulong, Cell>();

		#region Lifecycle

		protected override void HandleAwake()
		{
			BoardManager.OnCellAddedToBoard += CellAdded;
			BoardManager.OnCellRemovedFromBoard += CellRemoved;
			BoardManager.OnInitialCellsAddedToBoard += InitialCellsAdded;

			// Discards any serialized contents so each instance starts empty.
			_cells = new Dictionary<ulong, Cell>();
		}

		protected override void HandleOnDestroy()
		{
			BoardManager.OnCellAddedToBoard -= CellAdded;
			BoardManager.OnCellRemovedFromBoard -= CellRemoved;
			BoardManager.OnInitialCellsAddedToBoard -= InitialCellsAdded;

			_cells.Clear();
			// _cells is null after destruction. The BoardManager handlers are removed first so no
			// event reaches it.
			_cells = null;
		}

		#endregion

		/// <summary>
		/// Nothing to reload. The registry follows BoardManager events, not context updates.
		/// </summary>
		protected override void ReloadData ()
		{

		}

		/// <summary>
		/// Gets a <see cref="Cell"/> by cell id.
		/// </summary>
		/// <returns>The <see cref="Cell"/>.</returns>
		public Cell GetCellById(ulong cellId)
		{
			// Returns null for an id that is not registered.
			return _cells.GetValueOrDefault(cellId);
		}

		/// <summary>
		/// Indexer assignment replaces an earlier cell with the same id instead of throwing.
		/// </summary>
		private void CellAdded(Cell cell)
		{
			// Index the cell by its id.
			_cells[cell.CellId] = cell;
		}

		private void CellRemoved(Cell cell)
		{
			_cells.Remove(cell.CellId);
		}

		/// <summary>
		/// Full reset: cells not in the list are dropped, and for duplicate ids the last one wins.
		/// </summary>
		private void InitialCellsAdded(List<Cell> cellsAdded)
		{
			// Re-index all cells by cell id.
			_cells.Clear();
			foreach (var cell in cellsAdded)
			{
				_cells[cell.CellId] = cell;
			}
		}
	}

}
