/*
 * Protobuf change event marking a quest id as complete, with the shared header as field 1.
 */
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Core.ChangeEvents
{
    [ProtoContract]
    public class QuestCompleteChangeEventMessage : ProtobufMessage, IChangeEvent, ISerializableByteArray
    {
        /// <summary>
        /// Leaves the header null; the questId constructor creates it.
        /// </summary>
        public QuestCompleteChangeEventMessage() { }

        public QuestCompleteChangeEventMessage(int questId) : this()
        {
            this.ChangeEventMessage = new ChangeEventMessage();
            this.questId = questId;
        }

        [ProtoMember(1, Name = "changeEventMessage", IsRequired = true)]
        public ChangeEventMessage ChangeEventMessage { get; private set; }

        [ProtoMember(2)]
        public int questId;
        
    }
}
