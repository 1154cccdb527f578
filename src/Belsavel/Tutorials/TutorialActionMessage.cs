/*
 * Serialized description of a tutorial action: its type name and the scene objects it refers to.
 * MakeAction creates the matching TutorialAction from it.
 */
using System;
using ProtoBuf;
using Belsavel.Core.Protobuf;
using UnityEngine;

namespace Belsavel.Tutorials
{
  [Serializable]
  [ProtoContract]
  public class TutorialActionMessage : ProtobufMessage
  {
    private const string ActionNamespace = "Belsavel.Tutorials.Actions.";

    [ProtoMember(1)]
    public string actionType;
    [ProtoMember(2)]
    public TutorialActionGameObjectInfoMessage gameObjectInfo;

    public TutorialActionMessage() : base()
    {
      gameObjectInfo = new TutorialActionGameObjectInfoMessage();
    }

    public TutorialAction MakeAction()
    {
      // The name is first tried as given and then inside the Belsavel.Tutorials.Actions namespace,
      // so a short class name is enough for actions defined there.
      Type type = string.IsNullOrEmpty(actionType) ? null : Type.GetType(actionType) ?? Type.GetType(ActionNamespace + actionType);
      // Unknown, non-action or abstract types log an error and return null, which
      // TutorialActionQueue.AddAction ignores.
      if (type == null || !typeof(TutorialAction).IsAssignableFrom(type) || type.IsAbstract)
      {
        Debug.LogError("Unknown tutorial action type: " + actionType);
        return null;
      }

      // The type needs a public parameterless constructor; without one, Activator.CreateInstance
      // throws.
      TutorialAction action = (TutorialAction)Activator.CreateInstance(type);
      action.LoadFromMessage(this);
      return action;
    }
  }
}
