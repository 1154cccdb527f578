/*
 * Protobuf change event for skipping one task of a quest, recording the quest id, task index and
 * skip cost.
 */
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Core.ChangeEvents
{
    [ProtoContract]
    public class SkipQuestTaskChangeEventMessage : ProtobufMessage, IChangeEvent, ISerializableByteArray
    {
        /// <summary>
        /// Leaves the header null; only the three-argument constructor creates it.
        /// </summary>
        public SkipQuestTaskChangeEventMessage() { }

        public SkipQuestTaskChangeEventMessage(int questId, int taskIndex, int skipCost) : this()
        {
            this.ChangeEventMessage = new ChangeEventMessage();
            this.questId = questId;
            this.taskIndex = taskIndex;
            this.skipCost = skipCost;
        }

        [ProtoMember(1, Name = "changeEventMessage", IsRequired = true)]
        public ChangeEventMessage ChangeEventMessage { get; private set; }

        [ProtoMember(2)]
        public int questId;

        [ProtoMember(3)]
        public int taskIndex;

        [ProtoMember(4)]
        public int skipCost;
    }
}
