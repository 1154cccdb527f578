/*
 * Protobuf message wrapping a base craft definition in field 1 and exposing it as an
 * ICraftMessage.
 */
using System;
using ProtoBuf;
using Belsavel.Core.Protobuf;

namespace Belsavel.Crafting
{
	[Serializable]
	[ProtoContract]
	public class AppCraftMessage : ProtobufMessage, ICraftMessage
	{
		[ProtoMember(1)]
		public CraftMessage baseCraft = new CraftMessage();

		public CraftMessage BaseCraft
		{
			get { return baseCraft; }
		}
	}
}
