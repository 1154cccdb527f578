/*
 * Records one chain lock as a grid position, region, tile color and count. It has a copy
 * constructor and value equality over all five fields, so two messages for the same lock compare
 * equal and hash alike.
 */
using System;
using Belsavel.Core;
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Game
{
	[ProtoContract]
	[Serializable]
	public class ChainLockMessage : ProtobufMessage
	{
		[ProtoMember(1)] public int x;
		[ProtoMember(2)] public int y;
		[ProtoMember(3)] public int region;
		[ProtoMember(4)] public Tile.Color color;
		[ProtoMember(5)] public int count;

		public ChainLockMessage()
		{
		}

		public ChainLockMessage(ChainLockMessage other)
		{
			x = other.x;
			y = other.y;
			region = other.region;
			color = other.color;
			count = other.count;
		}

		public override bool Equals(object obj) {
			if( obj == null ) return false;
			
			ChainLockMessage other = obj as ChainLockMessage;
			if( other == null ) return false;

			if( x != other.x ) return false;
			if( y != other.y ) return false;
			if( region != other.region ) return false;
			if (color != other.color) return false;
			if( count != other.count ) return false;

			return true;
		}

		/// <summary>
		/// Each field is folded in by multiplying the running value by 397 and XORing the field.
		/// For example, x=1 gives 1, and then y=2 gives 1*397^2=399. Overflow wraps in the default
		/// unchecked context.
		/// </summary>
		public override int GetHashCode() {
			int hash = 0;
			hash = (hash * 397) ^ x;
			hash = (hash * 397) ^ y;
			hash = (hash * 397) ^ region;
			hash = (hash * 397) ^ Convert.ToInt32(color);
			hash = (hash * 397) ^ count;
			return hash;
		}
	}
}
