/*
 * Carries only an expansion id as a protobuf change event, with the shared ChangeEventMessage
 * header as required field 1; the id constructor chains to the parameterless one, so the header
 * exists before the id is set.
 */
using Belsavel.Core;
using Belsavel.Core.ChangeEvents;
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.CellBoard.ChangeEvents
{
    [ProtoContract]
    public class StartExpansionChangeEventMessage : ProtobufMessage, IChangeEvent, ISerializableByteArray
    {
        [ProtoMember(1, IsRequired = true)]
        public ChangeEventMessage ChangeEventMessage { get; set; }

        [ProtoMember(2)]
        [S8ServerDefaultValue(0)]
        public int expansionId;

        public StartExpansionChangeEventMessage()
        {
            this.ChangeEventMessage = new ChangeEventMessage();
        }

        public StartExpansionChangeEventMessage(int expansionId) : this()
        {
            this.expansionId = expansionId;
        }
    }
}
