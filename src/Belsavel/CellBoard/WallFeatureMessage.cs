/*
 * Protobuf record that holds a list of walls, initialized to an empty list.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using Belsavel.Core.Protobuf;

namespace Belsavel.CellBoard
{
	[Serializable]
	[ProtoContract]
	public class WallFeatureMessage : ProtobufMessage
	{
		[ProtoMember(1)]
		public List<WallMessage> walls = new List<WallMessage>();
	}
}
