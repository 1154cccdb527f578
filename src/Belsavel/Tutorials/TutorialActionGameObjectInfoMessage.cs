/*
 * Protobuf list of scene object names for a tutorial action; the constructor makes it an empty
 * array rather than null.
 */
using System;
using ProtoBuf;
using Belsavel.Core.Protobuf;

namespace Belsavel.Tutorials
{
  [Serializable]
  [ProtoContract]
  public class TutorialActionGameObjectInfoMessage : ProtobufMessage
  {
    [ProtoMember(1)]
    public string[] names;

    public TutorialActionGameObjectInfoMessage() : base()
    {
      names = new string[0];
    }
  }
}
