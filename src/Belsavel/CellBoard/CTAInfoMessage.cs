/*
 * Serializable dictionary from string keys to string values.
 */
using System;
using Belsavel.Core.Protobuf;

namespace Belsavel.CellBoard
{
	[Serializable]
	[ProtoContractTemplate(false)]
	public class CTAInfoMessage : ProtobufDictionary<String, String>
	{
		public CTAInfoMessage()
		{
		}
	}
}
