/*
 * A protobuf message holding the item quantities granted to the user at one threshold. Readers
 * check the list for null.
 */
using System;
using Belsavel.Core.Protobuf;
using System.Collections.Generic;
using ProtoBuf;

namespace Belsavel.Items
{
	[ProtoContract]
	[Serializable]
	public class UserScheduledItemGrantPerThresholdMessage : ProtobufMessage
	{
		[ProtoMember(1)]
		public List<ItemQuantityMessage> itemQuantities;

		public UserScheduledItemGrantPerThresholdMessage()
		{
		}


	}
}
