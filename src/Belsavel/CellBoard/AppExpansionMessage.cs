/*
 * Serializable expansion message that wraps a base ExpansionMessage as protobuf field 1 and
 * exposes it through IExpansionMessage.
 */
using System;
using ProtoBuf;
using Belsavel.Core.Protobuf;

namespace Belsavel.CellBoard
{
	[Serializable]
	[ProtoContract]
	public class AppExpansionMessage : ProtobufMessage, IExpansionMessage
	{
		[ProtoMember(1)]
		public ExpansionMessage baseExpansion = new ExpansionMessage();

		public ExpansionMessage BaseExpansion
		{
			get { return baseExpansion; }
		}
	}
}
