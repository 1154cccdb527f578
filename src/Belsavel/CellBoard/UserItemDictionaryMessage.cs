/*
 * Protobuf-serialized dictionary that maps integer keys to UserItemMessage entries and adds
 * nothing to its ProtobufDictionary base.
 */
using System;
using Belsavel.Core.Protobuf;

namespace Belsavel.CellBoard
{
	[Serializable]
	[ProtoContractTemplate(false)]
	public class UserItemDictionaryMessage : ProtobufDictionary<Int32, UserItemMessage>
	{
		public UserItemDictionaryMessage()
		{
		}
	}
}
