/*
 * Change event for sending a gift item to a list of profiles, behind a ChangeEventMessage header
 * in field 1.
 */
using System.Collections.Generic;
using Belsavel.Core;
using Belsavel.Core.ChangeEvents;
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Social.ChangeEvents
{
    [ProtoContract]
    public class SendGiftChangeEventMessage : ProtobufMessage, IChangeEvent, ISerializableByteArray
    {
        /// <summary>
        /// Parameterless constructor; it leaves the header and the profile list null and itemId at
        /// 0.
        /// </summary>
        public SendGiftChangeEventMessage() { }

        public SendGiftChangeEventMessage(List<string> profileIds, int itemId) : this()
        {
            // The other constructor always creates a new, empty header.
            this.ChangeEventMessage = new ChangeEventMessage();
            // The profile list is stored by reference, so later changes the caller makes to it
            // show up in the message.
            this.profileIds = profileIds;
            this.itemId = itemId;
        }

        /// <summary>
        /// The private setter limits assignment to the constructors of this class and to
        /// reflection.
        /// </summary>
        [ProtoMember(1, Name = "changeEventMessage", IsRequired = true)]
        public ChangeEventMessage ChangeEventMessage { get; private set; }

        [ProtoMember(2)]
        public List<string> profileIds;

        [ProtoMember(3)]
        public int itemId;
    }
}
