/*
 * Protobuf change event that records in field 2 whether puzzle hints are enabled; its constructor
 * fills required field 1 with a new ChangeEventMessage, which has a private setter.
 */
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Core.ChangeEvents
{
    [ProtoContract]
    public class PuzzleHintsChangeEventMessage : ProtobufMessage, IChangeEvent
    {
        public PuzzleHintsChangeEventMessage()
        {
            this.ChangeEventMessage = new ChangeEventMessage();
        }

        [ProtoMember(1, Name = "changeEventMessage", IsRequired = true)]
        public ChangeEventMessage ChangeEventMessage { get; private set; }

        [ProtoMember(2)]
        public bool hintsEnabled;
    }
}
