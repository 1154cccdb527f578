/*
 * Describes one conveyor cell: x, y and a direction. Equality and hashing use all three, which
 * lets ConveyorBeltMessage compare and hash its section lists element by element.
 */
using System;
using Belsavel.Core;
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Game
{
	[ProtoContract]
	[Serializable]
	public class ConveyorBeltSectionMessage : ProtobufMessage
	{
		[ProtoMember(1)] public int x;
		[ProtoMember(2)] public int y;
		[ProtoMember(3)] public ConveyorBeltDirection direction;

		public ConveyorBeltSectionMessage()
		{
		}

		public ConveyorBeltSectionMessage(ConveyorBeltSectionMessage other)
		{
			x = other.x;
			y = other.y;
			direction = other.direction;
		}

		public override bool Equals(object obj) {
			if( obj == null ) return false;
			
			ConveyorBeltSectionMessage other = obj as ConveyorBeltSectionMessage;
			if( other == null ) return false;

			if( x != other.x ) return false;
			if( y != other.y ) return false;
			if( direction != other.direction ) return false;

			return true;
		}
		
		/// <summary>
		/// Example: x=0, y=1 and direction value d give 0, then 1, then 397^d.
		/// </summary>
		public override int GetHashCode() {
			int hash = 0;
			hash = (hash * 397) ^ x;
			hash = (hash * 397) ^ y;
			hash = (hash * 397) ^ Convert.ToInt32(direction);
			return hash;
		}
	}
}
