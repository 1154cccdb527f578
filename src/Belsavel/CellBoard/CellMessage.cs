/*
 * Serializable record of one placed cell: its id, item, server grid position, rotation, a time
 * stamp, craft and secondary item ids, and a field of flag bits. Position and Rotation convert
 * between server and client coordinates. Position rounds to whole grid units when set.
 */
using System;
using ProtoBuf;
using UnityEngine;
using Belsavel.Core;
using Belsavel.Core.Protobuf;

namespace Belsavel.CellBoard
{
	[Serializable]
	[ProtoContract]
	public class CellMessage : ProtobufMessage
	{
		[ProtoMember(1)]
		public ulong cellId = 0;

		[ProtoMember(2)]
		public int itemId = 0;

		[ProtoMember(3)]
		public int x = 0;

		[ProtoMember(4)]
		public int z = 0;

		[ProtoMember(5)]
		public int rotation = 0;

		[ProtoMember(6)]
		public long startTime = 0;

		[ProtoMember(7)]
		public int craftId = 0;

		[ProtoMember(8)]
		public int secondaryItemId = 0;

		[ProtoMember(9)]
		public int flags = 0;

		public int ServerX
		{
			get { return x; }
		}

		public int ServerZ
		{
			get { return z; }
		}

		public Vector3 Position
		{
			get { return CellBoardExtensions.ServerToClientVector(x, 0, z); }
			set
			{
				Vector3 serverPosition = CellBoardExtensions.ClientToServerVector(value);
				// Rounds to the nearest grid coordinate, so converted values of 2.4 and 2.6 store
				// 2 and 3. Mathf.RoundToInt rounds halves to even, so 2.5 stores 2.
				x = Mathf.RoundToInt(serverPosition.x);
				z = Mathf.RoundToInt(serverPosition.z);
			}
		}

		public Quaternion Rotation
		{
			get { return CellBoardExtensions.ServerToClientRotation(rotation); }
			set { rotation = CellBoardExtensions.ClientToServerRotation(value); }
		}

		public bool IsFertilized
		{
			// The flags use the four low bits: fertilized 1, locked 2, in preparation 4,
			// constructable 8. Setting one leaves the others as they were.
			get { return BitManipulationUtils.GetBitValueForFlag(flags, 0x0000000000000001); }
			set { flags = BitManipulationUtils.SetBitValueForFlag(flags, 0x0000000000000001, value); }
		}

		public bool IsLocked
		{
			get { return BitManipulationUtils.GetBitValueForFlag(flags, 0x0000000000000002); }
			set { flags = BitManipulationUtils.SetBitValueForFlag(flags, 0x0000000000000002, value); }
		}

		public bool IsInPreparation
		{
			get { return BitManipulationUtils.GetBitValueForFlag(flags, 0x0000000000000004); }
			set { flags = BitManipulationUtils.SetBitValueForFlag(flags, 0x0000000000000004, value); }
		}

		public bool IsConstructable
		{
			get { return BitManipulationUtils.GetBitValueForFlag(flags, 0x0000000000000008); }
			set { flags = BitManipulationUtils.SetBitValueForFlag(flags, 0x0000000000000008, value); }
		}

		public bool IsBeingBuilt()
		{
			// The cell counts as under construction while startTime is later than TimeUtils.Now,
			// so that value marks when building ends.
			return startTime > TimeUtils.Now;
		}

		public bool IsReady()
		{
			// Ready means the cell is not under construction and not flagged as in preparation.
			return !IsBeingBuilt() && !IsInPreparation;
		}
	}
}
