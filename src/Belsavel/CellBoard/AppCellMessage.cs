/*
 * Serializable cell message that wraps a base CellMessage as protobuf field 1 and exposes it
 * through ICellMessage.
 */
using System;
using ProtoBuf;
using Belsavel.Core.Protobuf;

namespace Belsavel.CellBoard
{
	[Serializable]
	[ProtoContract]
	public class AppCellMessage : ProtobufMessage, ICellMessage
	{
		[ProtoMember(1)]
		public CellMessage baseCell = new CellMessage();

		public CellMessage BaseCell
		{
			get { return baseCell; }
		}
	}
}
