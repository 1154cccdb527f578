/*
 * Carries an expansion id and a cost as a protobuf change event, with the shared
 * ChangeEventMessage header as required field 1. Both constructors create a fresh header, so it is
 * non-null after construction; the two-argument constructor chains to the default one before
 * setting the fields.
 */
using Belsavel.Core;
using Belsavel.Core.ChangeEvents;
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.CellBoard.ChangeEvents
{
    [ProtoContract]
    public class FertilizeExpansionChangeEventMessage : ProtobufMessage, IChangeEvent, ISerializableByteArray
    {
        [ProtoMember(1, IsRequired = true)]
        public ChangeEventMessage ChangeEventMessage { get; set; }

        [ProtoMember(2)]
        [S8ServerDefaultValue(0)]
        public int expansionId;

        [ProtoMember(3)]
        [S8ServerDefaultValue(0)]
        public int cost;

        public FertilizeExpansionChangeEventMessage()
        {
            this.ChangeEventMessage = new ChangeEventMessage();
        }

        public FertilizeExpansionChangeEventMessage(int expansionId, int cost) : this()
        {
            this.expansionId = expansionId;
            this.cost = cost;
        }
    }
}
