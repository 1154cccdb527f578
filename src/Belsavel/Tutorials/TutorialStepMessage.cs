/*
 * Protobuf message that carries one tutorial step and turns it into a runtime TutorialStep.
 * MakeStep builds the step from the id, delay and checkpoint flag, then adds one action per action
 * message, in list order.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using Belsavel.Core.Protobuf;

namespace Belsavel.Tutorials
{
  [Serializable]
  [ProtoContract]
  public class TutorialStepMessage : ProtobufMessage
  {
    /// <summary>
    /// The member numbers are the wire tags, so changing one stops earlier serialized data from
    /// mapping back to this field.
    /// </summary>
    [ProtoMember(1)]
    public int stepId;
    [ProtoMember(2)]
    public float delay;
    [ProtoMember(3)]
    public bool isCheckpoint;
    [ProtoMember(4)]
    public List<TutorialActionMessage> actions;

    public TutorialStepMessage() : base()
    {
      actions = new List<TutorialActionMessage>();
    }

    public TutorialStep MakeStep()
    {
      TutorialStep step = new TutorialStep(stepId, delay, isCheckpoint);
      // The constructor sets an empty list, but a null list still returns a step that has no
      // actions.
      if (actions == null)
      {
        return step;
      }

      foreach (TutorialActionMessage actionMessage in actions)
      {
        step.AddAction(actionMessage.MakeAction());
      }

      return step;
    }
  }
}
