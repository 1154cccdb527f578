/*
 * Protobuf change event reporting a value for one task of a quest. The task is identified by quest
 * id, task index and task type.
 */
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Core.ChangeEvents
{
    [ProtoContract]
    public class QuestTaskChangeEventMessage : ProtobufMessage, IChangeEvent, ISerializableByteArray
    {
        public QuestTaskChangeEventMessage() { }

        public QuestTaskChangeEventMessage(int questId, double value, int taskIndex, int taskType) : this()
        {
            // Creating the header here stamps its time; the parameterless constructor leaves it
            // null.
            this.ChangeEventMessage = new ChangeEventMessage();
            this.questId = questId;
            this.value = value;
            this.taskIndex = taskIndex;
            this.taskType = taskType;
        }

        [ProtoMember(1, Name = "changeEventMessage", IsRequired = true)]
        public ChangeEventMessage ChangeEventMessage { get; private set; }

        [ProtoMember(2)]
        public int questId;

        /// <summary>
        /// The constructor never sets this float field, so new instances send 0 here and carry
        /// their value in field 6.
        /// </summary>
        [ProtoMember(3)]
        public float valueDeprecated;

        [ProtoMember(4)]
        public int taskIndex;

        [ProtoMember(5)]
        public int taskType;

        /// <summary>
        /// Tag 6 holds the double-precision value, kept apart from the float in tag 3.
        /// </summary>
        [ProtoMember(6)]
        public double value;
    }
}
