/*
 * Protobuf-serialized dictionary that maps integer keys to UserExpansionMessage entries and adds
 * nothing to its ProtobufDictionary base.
 */
using System;
using Belsavel.Core.Protobuf;

namespace Belsavel.CellBoard
{
	[Serializable]
	[ProtoContractTemplate(false)]
	public class UserExpansionDictionaryMessage : ProtobufDictionary<Int32, UserExpansionMessage>
	{
		public UserExpansionDictionaryMessage()
		{
		}
	}
}
