/*
 * Describes one rectangular ground area from the server: an expansion id, position, size and a
 * flat tile-id array. Tile counts and position are converted to client units. Tiles are stored
 * with index tileX * NumTilesZ + tileZ. Out-of-range reads and reads past the array return 0;
 * writes grow the array to the full tile count and keep the old values.
 */
using System;
using ProtoBuf;
using UnityEngine;
using Belsavel.Core.Protobuf;

namespace Belsavel.CellBoard
{
	[Serializable]
	[ProtoContract]
	public class GroundBlockMessage : ProtobufMessage
	{
		[ProtoMember(1)]
		public int expansionId = 0;

		[ProtoMember(2)]
		public int x = 0;

		[ProtoMember(3)]
		public int z = 0;

		[ProtoMember(4)]
		public int width = 0;

		[ProtoMember(5)]
		public int height = 0;

		[ProtoMember(6)]
		public int[] tileIds = null;

		public bool IsExpansion
		{
			// Ids of 0 or below are not treated as expansions.
			get { return expansionId > 0; }
		}

		public int NumTilesX
		{
			get { return CellBoardExtensions.ServerToClientDistance(width); }
		}

		public int NumTilesZ
		{
			get { return CellBoardExtensions.ServerToClientDistance(height); }
		}

		public Vector3 Position
		{
			get { return CellBoardExtensions.ServerToClientVector(x, 0, z); }
		}

		public int GetTileId(int tileX, int tileZ)
		{
			int index = TileIndex(tileX, tileZ);
			if (tileIds == null || index < 0 || index >= tileIds.Length)
			{
				return 0;
			}
			return tileIds[index];
		}

		public void SetTileId(int tileX, int tileZ, int tileId)
		{
			int index = TileIndex(tileX, tileZ);
			if (index < 0 || index >= NumTilesX * NumTilesZ)
			{
				return;
			}
			if (tileIds == null || tileIds.Length < NumTilesX * NumTilesZ)
			{
				int[] newTileIds = new int[NumTilesX * NumTilesZ];
				if (tileIds != null)
				{
					Array.Copy(tileIds, newTileIds, tileIds.Length);
				}
				tileIds = newTileIds;
			}
			tileIds[index] = tileId;
		}

		private int TileIndex(int tileX, int tileZ)
		{
			if (tileX < 0 || tileX >= NumTilesX || tileZ < 0 || tileZ >= NumTilesZ)
			{
				return -1;
			}
			// With NumTilesZ 4, tile (2, 3) maps to index 2 * 4 + 3 = 11.
			return tileX * NumTilesZ + tileZ;
		}
	}
}
