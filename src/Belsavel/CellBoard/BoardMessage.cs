/*
 * Serializable board state, whose cells, origin, size, ground, walls, user items, expansions and
 * purchases are protobuf fields. Cells are stored untyped so that each keeps its concrete type. A
 * dictionary keyed by cell id is built lazily from the list, is not a protobuf member and speeds
 * up lookups. AddCell and RemoveCell update the list and the dictionary together. Editing the
 * cells list directly leaves the dictionary out of date until ReconstructCellDictionary runs
 * again.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;
using Belsavel.Core;
using Belsavel.Core.Protobuf;

namespace Belsavel.CellBoard
{
	[Serializable]
	[ProtoContract]
	public class BoardMessage : ProtobufMessage
	{
		/// <summary>
		/// DynamicType records each entry's type, so different cell message classes keep their
		/// types through serialization. Every entry must implement ICellMessage for the
		/// dictionary's cast.
		/// </summary>
		[ProtoMember(1, DynamicType = true)]
		public List<object> cells = new List<object>();

		[ProtoMember(2)]
		public int boardVersion = 0;

		[ProtoMember(3)]
		public int x = 0;

		[ProtoMember(4)]
		public int z = 0;

		[ProtoMember(5)]
		public int width = 0;

		[ProtoMember(6)]
		public int height = 0;

		[ProtoMember(7)]
		public GroundMessage ground = new GroundMessage();

		[ProtoMember(8)]
		public WallFeatureMessage walls = new WallFeatureMessage();

		[ProtoMember(9)]
		public UserItemDictionaryMessage userItems = null;

		/// <summary>
		/// Starts as null. The UserExpansions property creates it on first read, so callers through
		/// that property never get null.
		/// </summary>
		[ProtoMember(10)]
		public UserExpansionDictionaryMessage userExpansions = null;

		[ProtoMember(11)]
		public List<int> userPurchasedItems = new List<int>();

		private Dictionary<ulong, object> _cellDictionary;

		public int ServerWidth
		{
			get { return width; }
		}

		public int ServerHeight
		{
			get { return height; }
		}

		public Vector3 Position
		{
			get { return CellBoardExtensions.ServerToClientVector(x, 0, z); }
		}

		public UserExpansionDictionaryMessage UserExpansions
		{
			get
			{
				if (userExpansions == null)
				{
					userExpansions = new UserExpansionDictionaryMessage();
				}
				return userExpansions;
			}
		}

		/// <summary>
		/// Covers only the board's size, starting at the local origin and ignoring x and z.
		/// </summary>
		public IntRect BaseIntRect()
		{
			// server width runs along the server x axis, which is the client z axis
			return CellBoardExtensions.ServerToClientIntRect(0, 0, height, width);
		}

		public void ReconstructCellDictionary()
		{
			_cellDictionary = new Dictionary<ulong, object>();
			if (cells == null)
			{
				cells = new List<object>();
			}
			foreach (object cell in cells)
			{
				// If two cells share an id, the later one wins in the dictionary, while both stay
				// in the list.
				_cellDictionary[((ICellMessage)cell).BaseCell.cellId] = cell;
			}
		}

		public object GetCellById(ulong cellId)
		{
			if (_cellDictionary == null)
			{
				ReconstructCellDictionary();
			}
			return _cellDictionary.GetValueOrDefault(cellId);
		}

		public void AddCell(ICellMessage cell)
		{
			if (_cellDictionary == null)
			{
				ReconstructCellDictionary();
			}
			ulong cellId = cell.BaseCell.cellId;
			object existing;
			// Adding an id that is already known replaces the old entry in both collections
			// instead of adding a second cell.
			if (_cellDictionary.TryGetValue(cellId, out existing))
			{
				cells.Remove(existing);
			}
			cells.Add(cell);
			_cellDictionary[cellId] = cell;
		}

		/// <summary>
		/// An unknown id leaves both collections unchanged.
		/// </summary>
		public void RemoveCell(ulong cellId)
		{
			if (_cellDictionary == null)
			{
				ReconstructCellDictionary();
			}
			object existing;
			if (_cellDictionary.TryGetValue(cellId, out existing))
			{
				cells.Remove(existing);
				_cellDictionary.Remove(cellId);
			}
		}
	}
}
