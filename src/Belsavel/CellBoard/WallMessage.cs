/*
 * Protobuf record for one wall: item id, server-side x and z, rotation and an optional decoration.
 * Client positions are computed on each read by passing x and z through
 * CellBoardExtensions.ServerToClientVector with y fixed at 0. The rounded properties snap those
 * positions to whole units.
 */
using System;
using ProtoBuf;
using UnityEngine;
using Belsavel.Core.Protobuf;

namespace Belsavel.CellBoard
{
	[Serializable]
	[ProtoContract]
	public class WallMessage : ProtobufMessage
	{
		[ProtoMember(1)]
		public int itemId = 0;

		[ProtoMember(2)]
		public int x = 0;

		[ProtoMember(3)]
		public int z = 0;

		[ProtoMember(4)]
		public int rotation = 0;

		/// <summary>
		/// Stays null unless a decoration is assigned.
		/// </summary>
		[ProtoMember(5)]
		public WallDecorationMessage decoration = null;

		public Vector3 Position
		{
			get { return CellBoardExtensions.ServerToClientVector(x, 0, z); }
		}

		public float ClientX
		{
			get { return Position.x; }
		}

		public float ClientZ
		{
			get { return Position.z; }
		}

		public int RoundedClientX
		{
			get { return Mathf.RoundToInt(ClientX); }
		}

		public int RoundedClientZ
		{
			get { return Mathf.RoundToInt(ClientZ); }
		}
	}
}
