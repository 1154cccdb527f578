/*
 * Change event for accepting requests. It carries the accepted request ids and the related profile
 * ids behind a ChangeEventMessage header in field 1.
 */
using System.Collections.Generic;
using Belsavel.Core;
using Belsavel.Core.ChangeEvents;
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Social.ChangeEvents
{
    [ProtoContract]
    public class AcceptRequestChangeEventMessage : ProtobufMessage, IChangeEvent, ISerializableByteArray
    {
        /// <summary>
        /// Parameterless constructor; it leaves the header and both lists null until they are set.
        /// </summary>
        public AcceptRequestChangeEventMessage() { }

        public AcceptRequestChangeEventMessage(List<string> requestIds, List<string> profileIds) : this()
        {
            // The other constructor always creates a new, empty header.
            this.ChangeEventMessage = new ChangeEventMessage();
            // The lists are stored by reference, so later changes the caller makes to them show up
            // in the message.
            this.requestIds = requestIds;
            this.profileIds = profileIds;
        }

        /// <summary>
        /// The private setter limits assignment to the constructors of this class and to
        /// reflection.
        /// </summary>
        [ProtoMember(1, Name = "changeEventMessage", IsRequired = true)]
        public ChangeEventMessage ChangeEventMessage { get; private set; }

        [ProtoMember(2)]
        public List<string> requestIds;

        [ProtoMember(3)]
        public List<string> profileIds;
    }
}
