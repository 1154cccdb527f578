/*
 * Holds one order's protobuf data: a required hash, a name key, the items it needs and gives, two
 * durations in seconds and two long timestamps. The item arrays are private serialized fields read
 * through getters that turn null into an empty array, so callers never see null.
 */
using System;
using System.Collections.Generic;

using ProtoBuf;

using Belsavel.Core;
using Belsavel.Core.Protobuf;
using Belsavel.Items;

namespace Belsavel.OrderBoard {
	[ProtoContract]
	[Serializable]
	public class OrderMessage : ProtobufMessage {
        public OrderMessage() {
        }

        /// <summary>
        /// Both lists must be non-null; each is copied into a new array, so later changes to the
        /// lists do not reach the message.
        /// </summary>
        public OrderMessage(string hash, List<ItemQuantityMessage> itemRequirements, List<ItemQuantityMessage> itemRewards) {
            this.hash = hash;
            _itemRequirements = itemRequirements.ToArray();
            _itemRewards = itemRewards.ToArray();
        }

		[ProtoMember(1, IsRequired = true)]
		public string hash;
        [ProtoMember(2)]
        public string nameLocalizationKey;
        [ProtoMember(3, Name = "itemRequirements")]
        ItemQuantityMessage[] _itemRequirements;
		public ItemQuantityMessage[] ItemRequirements {
			get {
				if (_itemRequirements == null)
					_itemRequirements = new ItemQuantityMessage[0];
				return _itemRequirements;
			}
		}
		[ProtoMember(4, Name = "itemRewards")]
		ItemQuantityMessage[] _itemRewards;
		public ItemQuantityMessage[] ItemRewards {
			get {
				if (_itemRewards == null)
					_itemRewards = new ItemQuantityMessage[0];
				return _itemRewards;
			}
		}
		[ProtoMember(5)]
		public int cooldownDurationSeconds;
		[ProtoMember(6)]
		public int maturityDurationSeconds;
        [ProtoMember(7)]
        public long assignedTime;
        [ProtoMember(8)]
        public long deliveryStartedTime;
	}
}
