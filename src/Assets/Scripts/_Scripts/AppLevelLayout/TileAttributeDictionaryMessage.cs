/*
 * Maps tiles to their fill and fall odds; lookups depend on AppTileMessage's value-based equality.
 */
using ProtoBuf;
using System;
using Belsavel.Core.Protobuf;
using Belsavel.Levels;

namespace Belsavel.Game
{
  [Serializable]
  [ProtoContractTemplate]
  public class TileAttributeDictionaryMessage : ProtobufDictionary<AppTileMessage, TileAttributeMessage>
  {
    public TileAttributeDictionaryMessage() : base() { }
  }
}
