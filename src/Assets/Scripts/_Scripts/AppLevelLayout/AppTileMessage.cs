/*
 * Wraps a tile's primary property so it can serve as a dictionary key, as in
 * TileAttributeDictionaryMessage: equality and hashing both defer to primary.
 */
using ProtoBuf;

using System;

using Belsavel.Core;
using Belsavel.Core.Protobuf;
using Belsavel.Core.Protobuf.DynamicVariant;
using Belsavel.Levels;

namespace Belsavel.Game
{
  [ProtoContract]
  public class AppTileMessage : ProtobufMessage
  {
    [ProtoMember(1)]
    public TilePrimaryPropertyMessage primary;

		public AppTileMessage():base()
		{
			primary = new TilePrimaryPropertyMessage();
		}

    /// <summary>
    /// A null source leaves the fresh primary from this() in place.
    /// </summary>
    public AppTileMessage(AppTileMessage other) : this()
    {
      if (other != null)
      {
        primary = new TilePrimaryPropertyMessage(other.primary);
      }
    }

    public override bool Equals(object obj)
    {
      if (obj == null)
        return false;

      AppTileMessage other = obj as AppTileMessage;

      if ((object)other == null)
        return false;

		if (!primary.Equals(other.primary))
			return false;

      return true;
    }

    public override int GetHashCode()
    {
      int hash = 0;
      // Because hash starts at 0 and 0*397 is 0, the result is just primary's hash.
      hash = (hash * 397) ^ primary.GetHashCode();
      return hash;
    }
  }
}
