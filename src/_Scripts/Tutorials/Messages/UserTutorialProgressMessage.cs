/*
 * Per-tutorial progress record holding the tutorial id, the current step and a state that is
 * stored as an int and exposed as TutorialProgressState through a cast.
 */
using UnityEngine;
using ProtoBuf;
using Belsavel.Core;
using Belsavel.Core.Protobuf;

namespace Belsavel.Tutorials
{
  [System.Serializable]
  [ProtoContract]
  public class UserTutorialProgressMessage: ProtobufMessage
  {
    [ProtoMember(1)]
    public int tutorialId;
    [ProtoMember(2)]
    public int stepId;
    [ProtoMember(3, Name = "state")]
    [SerializeField]
    private int _state;

    public TutorialProgressState State
    {
      get
      {
        return (TutorialProgressState)_state;
      }
      set
      {
        _state = (int)value;
      }
    }

    public bool IsInProgress()
    {
      return State == TutorialProgressState.Started;
    }

    public bool IsCompletedOrSkipped()
    {
      return State == TutorialProgressState.Completed || State == TutorialProgressState.Skipped;
    }
  }
}
