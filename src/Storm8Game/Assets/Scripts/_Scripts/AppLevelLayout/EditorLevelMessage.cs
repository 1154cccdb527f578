/*
 * Carries a level's editor name and comment text; the copy constructor shares the string
 * references, which behaves as an independent copy because strings are immutable.
 */
using UnityEngine;
using System;
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Game
{
  [System.Serializable]
  [ProtoContract]
  public class EditorLevelMessage : ProtobufMessage
  {
    [ProtoMember(1)]
    public string name;

    [ProtoMember(2)]
    public string comments;

    public EditorLevelMessage()
    {
    }

    public EditorLevelMessage(EditorLevelMessage other)
    {
      name = other.name;
      comments = other.comments;
    }
  }
}
