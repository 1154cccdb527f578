/*
 * Protobuf change event carrying two integers at tags 2 and 3, with its ChangeEventMessage created
 * in the constructor and marked required at tag 1. It lists only IChangeEvent, which already
 * brings in ISerializableByteArray.
 */
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Core.ChangeEvents
{
    [ProtoContract]
    public class InfiniteEnergyChangeEventMessage : ProtobufMessage, IChangeEvent
    {
        public InfiniteEnergyChangeEventMessage()
        {
            this.ChangeEventMessage = new ChangeEventMessage();
        }

        [ProtoMember(1, Name = "changeEventMessage", IsRequired = true)]
        public ChangeEventMessage ChangeEventMessage { get; private set; }

        [ProtoMember(2)]
        public int timeForInfiniteEnergy;

        [ProtoMember(3)]
        public int infiniteEnergyLastCheckPoint;
    }
}
