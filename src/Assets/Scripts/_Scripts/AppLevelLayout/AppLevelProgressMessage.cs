/*
 * Exposes a level's progress record, created empty at construction, through the
 * ILevelProgressMessage property.
 */
using UnityEngine;
using Belsavel.Core.Protobuf;
using Belsavel.Levels;
using ProtoBuf;

namespace Belsavel.Game
{
  [System.Serializable]
  [ProtoContract]
  public class AppLevelProgressMessage : ProtobufMessage, ILevelProgressMessage
  {
    [ProtoMember(1)]
    public LevelProgressMessage levelProgress;

    public AppLevelProgressMessage() : base()
    {
      levelProgress = new LevelProgressMessage();
    }

    public LevelProgressMessage LevelProgress
    {
      get
      {
        return levelProgress;
      }
    }
  }
}
