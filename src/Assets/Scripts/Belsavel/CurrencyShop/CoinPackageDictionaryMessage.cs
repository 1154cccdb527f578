/*
 * Protobuf dictionary of coin package messages keyed by item id; CoinPackageList casts its object
 * values.
 */
#pragma warning disable 108, 114, 219
using System;
using Belsavel.Core.API;
using Belsavel.Core.Protobuf;
using ProtoBuf;
namespace Belsavel.CurrencyShop
{
	[Serializable, ProtoContractTemplate(true)]
	public class CoinPackageDictionaryMessage : ProtobufDictionary<int, object>
	{
		public CoinPackageDictionaryMessage()
		{
		}
	}
}
