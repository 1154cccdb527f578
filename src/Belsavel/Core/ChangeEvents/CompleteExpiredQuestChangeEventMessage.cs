/*
 * Protobuf change event for completing an expired quest, carrying the quest id and a reward cost
 * alongside the shared header.
 */
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Core.ChangeEvents
{
    [ProtoContract]
    public class CompleteExpiredQuestChangeEventMessage : ProtobufMessage, IChangeEvent, ISerializableByteArray
    {
        /// <summary>
        /// Leaves the header null; only the two-argument constructor creates it.
        /// </summary>
        public CompleteExpiredQuestChangeEventMessage()
        {
        }

        public CompleteExpiredQuestChangeEventMessage(int questId, int rewardCost) : this()
        {
            this.ChangeEventMessage = new ChangeEventMessage();
            this.questId = questId;
            this.rewardCost = rewardCost;
        }

        [ProtoMember(1, Name = "changeEventMessage", IsRequired = true)]
        public ChangeEventMessage ChangeEventMessage { get; private set; }

        [ProtoMember(2)]
        public int questId;

        [ProtoMember(3)]
        public int rewardCost;
    }
}
