/*
 * Protobuf container for cached transactions; the list is created at construction, so a new
 * instance holds an empty list rather than null.
 */
#pragma warning disable 108, 114, 219
using System.Collections.Generic;
using Belsavel.Core.Protobuf;
using ProtoBuf;
namespace Belsavel.Shop
{
	[ProtoContract]
	public class CachedTransactionListMessage : ProtobufMessage
	{
		[ProtoMember(1)]
		public List<CachedTransactionMessage> transactions = new List<CachedTransactionMessage>();
	}
}
