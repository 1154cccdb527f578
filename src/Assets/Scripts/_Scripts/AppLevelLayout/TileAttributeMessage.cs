/*
 * Stores two per-tile float odds, fillProbability and fallProbability, with a copy constructor
 * that copies both.
 */
using ProtoBuf;

using System;

using Belsavel.Core;
using Belsavel.Core.Protobuf;
using Belsavel.Levels;
using Belsavel.Game;

namespace Belsavel.Game
{
  [Serializable]
  [ProtoContract]
  public class TileAttributeMessage : ProtobufMessage
  {
    [ProtoMember(1)]
    public float fillProbability;

    [ProtoMember(2)]
    public float fallProbability;

    public TileAttributeMessage() { }

    /// <summary>
    /// other must be non-null; both fields are value types, so the copy is independent.
    /// </summary>
    public TileAttributeMessage( TileAttributeMessage other )
    {
      fillProbability = other.fillProbability;
      fallProbability = other.fallProbability;
    }
  }
}
