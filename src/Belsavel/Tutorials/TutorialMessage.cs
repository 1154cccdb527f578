/*
 * Serialized tutorial, an id with its step messages, which MakeTutorial turns into a playable
 * Tutorial.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;
using Belsavel.Core.Protobuf;

namespace Belsavel.Tutorials
{
  [Serializable]
  [ProtoContract]
  public class TutorialMessage : ProtobufMessage
  {
    [ProtoMember(1)]
    public int tutorialId;
    [ProtoMember(2)]
    public List<TutorialStepMessage> steps;

    public TutorialMessage() : base()
    {
      steps = new List<TutorialStepMessage>();
    }

    public Tutorial MakeTutorial()
    {
      Tutorial tutorial = new Tutorial(tutorialId);
      // A null step list yields a tutorial with no steps.
      if (steps == null)
      {
        return tutorial;
      }

      // Steps are added sorted by stepId, so their stored order doesn't matter; OrderBy keeps
      // steps with equal ids in stored order.
      foreach (TutorialStepMessage stepMessage in steps.OrderBy(step => step.stepId))
      {
        tutorial.AddStep(stepMessage.MakeStep());
      }

      return tutorial;
    }
  }
}
