/*
 * Protobuf change event carrying a tutorial progress update: the required header in field 1 and
 * the user's progress record in field 2, both created by the parameterless constructor.
 */
using ProtoBuf;
using Belsavel.Core.ChangeEvents;
using Belsavel.Core.Protobuf;

namespace Belsavel.Tutorials
{
  [ProtoContract]
  public class TutorialProgressUpdatedChangeEventMessage : ProtobufMessage, IChangeEvent
  {
    [ProtoMember(1, Name = "changeEventMessage", IsRequired = true)]
    public ChangeEventMessage ChangeEventMessage { get; private set; }

    [ProtoMember(2)]
    public UserTutorialProgressMessage progressMessage;

    public TutorialProgressUpdatedChangeEventMessage() : base()
    {
      ChangeEventMessage = new ChangeEventMessage();
      progressMessage = new UserTutorialProgressMessage();
    }

    /// <summary>
    /// Chains to the parameterless constructor first so that progressMessage exists, then records
    /// the given step as Started.
    /// </summary>
    public TutorialProgressUpdatedChangeEventMessage(int tutorialId, int stepId) : this()
    {
      progressMessage.tutorialId = tutorialId;
      progressMessage.stepId = stepId;
      progressMessage.State = TutorialProgressState.Started;
    }
  }
}
