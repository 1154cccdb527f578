#pragma warning disable 108, 114, 219
using System;
using Belsavel.Core.Protobuf;
using ProtoBuf;
namespace Belsavel.Shop
{
	/// <summary>
	/// Protobuf dictionary mapping an integer product type to a string-to-string dictionary.
	/// </summary>
	[Serializable, ProtoContractTemplate]
	public class StoreProductTypeToMapMessage : ProtobufDictionary<int, StringToStringDictionaryMessage>
	{
		public StoreProductTypeToMapMessage()
		{
		}
	}
}
