/*
 * Protobuf message wrapping a CategorySlotMessage as field 1. It exposes that slot through
 * ICategorySlotMessage, the interface the build menu reads slot names and category pairs through.
 */
using System;
using ProtoBuf;
using Belsavel.Core.Protobuf;

namespace Belsavel.Market
{
	[Serializable]
	[ProtoContract]
	public class AppCategorySlotMessage : ProtobufMessage, ICategorySlotMessage
	{
		[ProtoMember(1)]
		public CategorySlotMessage baseCategorySlot = new CategorySlotMessage();

		public CategorySlotMessage BaseCategorySlot
		{
			get { return baseCategorySlot; }
		}
	}
}
