/*
 * A protobuf message pairing a threshold value with the item quantities granted there. Comparison
 * uses only thresholdValue, so two entries with equal values sort as equal.
 */
using System;
using Belsavel.Core.Protobuf;
using System.Collections.Generic;
using ProtoBuf;


namespace Belsavel.Items
{
	[ProtoContract]
	[Serializable]
	public class ItemGrantsAtThresholdMessage : ProtobufMessage, IComparable<ItemGrantsAtThresholdMessage>
	{
		[ProtoMember(1)]
		public int thresholdValue;

		[ProtoMember(2)]
		public List<ItemQuantityMessage> itemsToGrant;



		public ItemGrantsAtThresholdMessage()
		{
		}


		public int CompareTo(ItemGrantsAtThresholdMessage other)
		{
		    return this.thresholdValue.CompareTo(other.thresholdValue);
		}

	}
}
