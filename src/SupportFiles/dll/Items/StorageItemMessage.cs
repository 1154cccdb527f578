/*
 * A protobuf message with a single storage capacity value.
 */
using System;
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Items
{
	[Serializable]
	[ProtoContract]
	public class StorageItemMessage : ProtobufMessage
	{
		[ProtoMember(1)]
		public int capacity;
	}
}
