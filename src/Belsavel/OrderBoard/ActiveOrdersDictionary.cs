/*
 * Declares a serializable protobuf dictionary from string keys to object values, adding nothing to
 * its base type.
 */
using System;

using ProtoBuf;

using Belsavel.Core;
using Belsavel.Core.Protobuf;

namespace Belsavel.OrderBoard {
	[ProtoContractTemplate(true)]
	[Serializable]
	public class ActiveOrdersDictionaryMessage : ProtobufDictionary<string, object> {
		public ActiveOrdersDictionaryMessage() {
		}
	}
}
