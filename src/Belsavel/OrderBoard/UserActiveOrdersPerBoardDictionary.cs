/*
 * Declares a protobuf dictionary mapping each int key to an ActiveOrdersDictionaryMessage of
 * string-to-object entries.
 */
using System;

using ProtoBuf;

using Belsavel.Core;
using Belsavel.Core.Protobuf;

namespace Belsavel.OrderBoard {
	[ProtoContractTemplate]
	[Serializable]
	public class UserActiveOrdersPerBoardDictionaryMessage : ProtobufDictionary<int, ActiveOrdersDictionaryMessage> {
		public UserActiveOrdersPerBoardDictionaryMessage() {
		}
	}
}
