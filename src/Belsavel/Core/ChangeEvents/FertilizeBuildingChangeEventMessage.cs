/*
 * Protobuf change event for fertilizing a building cell. A nested CellChangeEventMessage supplies
 * the cell id and header, and a prorated cost travels as field 2. Unlike most of the cell-based
 * events here, it does not implement the loot-drop interface.
 */
using Belsavel.CellBoard;
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Core.ChangeEvents
{
    [ProtoContract]
    public class FertilizeBuildingChangeEventMessage : ProtobufMessage, IChangeEvent, ISerializableByteArray
    {
        [ProtoMember(1, IsRequired = true)]
        public CellChangeEventMessage cellChangeEventMessage;
        public ChangeEventMessage ChangeEventMessage
        {
            get
            {
                // Throws NullReferenceException until cellChangeEventMessage is set, as on a
                // parameterless instance.
                return this.cellChangeEventMessage.ChangeEventMessage;
            }
        }
        [ProtoMember(2)]
        public int proratedFertilizedCost;
        public FertilizeBuildingChangeEventMessage()
        {
        }

        public FertilizeBuildingChangeEventMessage(ulong cellId, int proratedFertilizedCost) : this()
        {
            this.cellChangeEventMessage = new CellChangeEventMessage(cellId);
            this.proratedFertilizedCost = proratedFertilizedCost;
        }
    }
}
