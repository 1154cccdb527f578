/*
 * Protobuf change event reporting a skipped tutorial; the parameterless constructor creates the
 * required header in field 1, and the other overload then sets the tutorial id in field 2.
 */
using ProtoBuf;
using Belsavel.Core.ChangeEvents;
using Belsavel.Core.Protobuf;

namespace Belsavel.Tutorials
{
  [ProtoContract]
  public class TutorialSkippedChangeEventMessage : ProtobufMessage, IChangeEvent
  {
    [ProtoMember(1, Name = "changeEventMessage", IsRequired = true)]
    public ChangeEventMessage ChangeEventMessage { get; private set; }

    [ProtoMember(2)]
    public int tutorialId;

    public TutorialSkippedChangeEventMessage() : base()
    {
      ChangeEventMessage = new ChangeEventMessage();
    }

    public TutorialSkippedChangeEventMessage(int tutorialId) : this()
    {
      this.tutorialId = tutorialId;
    }
  }
}
