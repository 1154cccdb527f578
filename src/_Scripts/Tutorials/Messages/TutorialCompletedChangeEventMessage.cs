/*
 * Protobuf change event reporting a finished tutorial: field 1 holds the required change event
 * header, which the parameterless constructor creates so it is never null, and field 2 holds the
 * tutorial id.
 */
using ProtoBuf;
using Belsavel.Core.ChangeEvents;
using Belsavel.Core.Protobuf;

namespace Belsavel.Tutorials
{
  [ProtoContract]
  public class TutorialCompletedChangeEventMessage : ProtobufMessage, IChangeEvent
  {
    [ProtoMember(1, Name = "changeEventMessage", IsRequired = true)]
    public ChangeEventMessage ChangeEventMessage { get; private set; }

    [ProtoMember(2)]
    public int tutorialId;

    public TutorialCompletedChangeEventMessage() : base()
    {
      ChangeEventMessage = new ChangeEventMessage();
    }

    public TutorialCompletedChangeEventMessage(int tutorialId) : this()
    {
      this.tutorialId = tutorialId;
    }
  }
}
