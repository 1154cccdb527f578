/*
 * Serialisable dictionary of world-map vignettes keyed by an int.
 */
using System;

using ProtoBuf;

using Belsavel.Core.Protobuf;

namespace Belsavel.Game
{
	[SerializableAttribute]
	[ProtoContractTemplate()]
	public class  WorldMapVignetteDictionaryMessage : ProtobufDictionary<int, WorldMapVignetteMessage>
	{
	}
}
