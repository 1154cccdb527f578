/*
 * Protobuf list of ground blocks, initialised empty so it is non-null on a fresh instance.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using Belsavel.Core.Protobuf;

namespace Belsavel.CellBoard
{
	[Serializable]
	[ProtoContract]
	public class GroundMessage : ProtobufMessage
	{
		[ProtoMember(1)]
		public List<GroundBlockMessage> groundBlocks = new List<GroundBlockMessage>();
	}
}
