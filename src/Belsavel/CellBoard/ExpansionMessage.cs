/*
 * Holds one expansion's server-side rectangle, maturity, fertilize cost and bit flags as a
 * protobuf message, and derives client-space geometry from it. Server x and width map to client z
 * and height, so the bounding rects pass (z, x, height, width) to the conversion helpers. Center
 * lifts the client rect centre onto the y = 0 plane.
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
	public class ExpansionMessage : ProtobufMessage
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
		public long maturity = 0;

		[ProtoMember(7)]
		public int fertilizeCost = 0;

		[ProtoMember(8)]
		public int flags = 0;

		public int ServerX
		{
			get { return x; }
		}

		public int ServerZ
		{
			get { return z; }
		}

		public string ExpansionKey
		{
			// For expansionId 7 this gives "expansion_7".
			get { return "expansion_" + expansionId; }
		}

		public IntRect IntBoundingRect
		{
			// server x runs along the client z axis
			get { return CellBoardExtensions.ServerToClientIntRect(z, x, height, width); }
		}

		public Rect BoundingRect
		{
			get { return CellBoardExtensions.ServerToClientRect(z, x, height, width); }
		}

		public Vector3 Center
		{
			get
			{
				Vector2 center = BoundingRect.center;
				return new Vector3(center.x, 0, center.y);
			}
		}

		public bool IsDisabled
		{
			// Each flag getter tests one bit of flags: 0x1 here, 0x2 and 0x4 in the next two.
			get { return BitManipulationUtils.GetBitValueForFlag(flags, 0x0000000000000001); }
		}

		public bool IsLocked
		{
			get { return BitManipulationUtils.GetBitValueForFlag(flags, 0x0000000000000002); }
		}

		public bool NeverHasSign
		{
			get { return BitManipulationUtils.GetBitValueForFlag(flags, 0x0000000000000004); }
		}
	}
}
