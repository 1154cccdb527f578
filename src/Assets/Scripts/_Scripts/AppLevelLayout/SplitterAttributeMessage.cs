/*
 * Holds five integer settings for splitter tiles: fall size, the potential piece range, fill count
 * and fill size. The copy constructor copies all five, and the parameterless one leaves them at
 * zero.
 */
using ProtoBuf;

using System;

using Belsavel.Core;
using Belsavel.Core.Protobuf;

namespace Belsavel.Game
{
	[System.Serializable]
    [ProtoContract]
	public class SplitterAttributeMessage : ProtobufMessage
	{
		[S8ServerDefaultValueAttribute(1)]
		[ProtoMember(1)]
		public int fallSize;

		[ProtoMember(2)]
		public int minPotentialPieces;
		
		[ProtoMember(3)]
		public int maxPotentialPieces;
		
		[ProtoMember(4)]
		public int fillCount;

		[S8ServerDefaultValueAttribute(1)]
		[ProtoMember(5)]
		public int fillSize;

		public SplitterAttributeMessage() {}

		/// <summary>
		/// other must be non-null.
		/// </summary>
		public SplitterAttributeMessage( SplitterAttributeMessage other )
		{
			fallSize = other.fallSize;
			minPotentialPieces = other.minPotentialPieces;
			maxPotentialPieces = other.maxPotentialPieces;
			fillCount = other.fillCount;
			fillSize = other.fillSize;
		}
	}
}
