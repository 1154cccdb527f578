/*
 * Records which properties a slot has: the types list holds the kinds that are present, and each
 * kind keeps its data in its own nullable field. Properties lazily builds a dictionary from kind
 * to field, and Add writes the field, appends the kind if it is new and updates that dictionary.
 * Equals and GetHashCode work through the dictionary, so they compare which kinds are present and
 * their contents, whatever order types is in.
 */
using ProtoBuf;
using System.Collections.Generic;
using Belsavel.Core;
using Belsavel.Core.Protobuf;
using Core.ITS;
using System;
using System.Linq;

namespace Belsavel.Game
{
    [Serializable]
    [ProtoContract]
    public class TileSlotPropertiesMessage : Belsavel.Core.Protobuf.ProtobufMessage
    {
        /// <summary>
        /// Insertion order is kept, but repeated kinds in a decoded list collapse into one
        /// dictionary key.
        /// </summary>
        [ProtoMember(1)]
        public List<TileSlotPropertyType> types;

        [ProtoMember(2)]
        public TileSlotPropertyGlassMessage glass;

        [ProtoMember(3)]
        public TileSlotPropertyTrappedMessage trapped;

        /// <summary>
        /// wallRight and wallTop share one message class; only the field, and the key that maps to
        /// it, tells which side is meant.
        /// </summary>
        [ProtoMember(4)]
        public TileSlotPropertyWallMessage wallRight;

        [ProtoMember(5)]
        public TileSlotPropertyWallMessage wallTop;

        [ProtoMember(6)]
        public TileSlotPropertyChainMessage chain;

        public TileSlotPropertiesMessage()
        {
            types = new List<TileSlotPropertyType>();
        }

        /// <summary>
        /// Copies the kind list and rebuilds each non-null field; the dictionary is not copied and
        /// is rebuilt on first access.
        /// </summary>
        public TileSlotPropertiesMessage(TileSlotPropertiesMessage other)
        {
            types = new List<TileSlotPropertyType>(other.types);

            if (other.glass != null)
            {
                glass = new TileSlotPropertyGlassMessage(other.glass);
            }

            if (other.trapped != null)
            {
                trapped = new TileSlotPropertyTrappedMessage(other.trapped);
            }

            if (other.wallRight != null)
            {
                wallRight = new TileSlotPropertyWallMessage(other.wallRight);
            }

            if (other.wallTop != null)
            {
                wallTop = new TileSlotPropertyWallMessage(other.wallTop);
            }

            if (other.chain != null)
            {
                chain = new TileSlotPropertyChainMessage(other.chain);
            }
        }

        /// <summary>
        /// Not serialized. It is built only once, so edits made directly to types or the fields
        /// after the first read are not seen here; Add keeps the two in step.
        /// </summary>
        private Dictionary<TileSlotPropertyType, ProtobufMessage> _properties;

        public Dictionary<TileSlotPropertyType, ProtobufMessage> Properties
        {
            get
            {
                if (_properties == null)
                {
                    _properties = new Dictionary<TileSlotPropertyType, ProtobufMessage>();
                    foreach (var type in types)
                    {
                        ProtobufMessage message = null;
                        // A kind with no case below maps to null.
                        switch (type)
                        {
                            case TileSlotPropertyType.Glass: message = glass; break;
                            case TileSlotPropertyType.Trapped: message = trapped; break;
                            case TileSlotPropertyType.WallRight: message = wallRight; break;
                            case TileSlotPropertyType.WallTop: message = wallTop; break;
                            case TileSlotPropertyType.Chain: message = chain; break;
                        }
                        _properties.Update(type, message);
                    }
                }
                return _properties;
            }
        }

        /// <summary>
        /// msg must match the kind, or the cast throws InvalidCastException; a kind with no case is
        /// still recorded, with a null value.
        /// </summary>
        public void Add(TileSlotPropertyType type, ProtobufMessage msg)
        {
            ProtobufMessage prop = null;
            switch (type)
            {
                case TileSlotPropertyType.Glass: glass = (TileSlotPropertyGlassMessage)msg; prop = glass; break;
                case TileSlotPropertyType.Trapped: trapped = (TileSlotPropertyTrappedMessage)msg; prop = trapped; break;
                case TileSlotPropertyType.WallRight: wallRight = (TileSlotPropertyWallMessage)msg; prop = wallRight; break;
                case TileSlotPropertyType.WallTop: wallTop = (TileSlotPropertyWallMessage)msg; prop = wallTop; break;
                case TileSlotPropertyType.Chain: chain = (TileSlotPropertyChainMessage)msg; prop = chain; break;
            }
            // Reading Properties first builds the cache from the current list, so the new kind is
            // added once, by the Update below, and not also during that build. Re-adding Glass
            // leaves one Glass in types while the glass field takes the new message.
            if (!Properties.ContainsKey(type))
            {
                types.Add(type);
            }
            Properties.Update(type, prop);
        }

        public override bool Equals(System.Object obj)
        {
            if (obj == null) return false;

            TileSlotPropertiesMessage o = obj as TileSlotPropertiesMessage;
            if ((object)o == null) return false;
            
            // Equal counts together with every key found on the other side means both hold the
            // same set of kinds.
            if (Properties.Count != o.Properties.Count) return false;
            
            foreach (var key in Properties.Keys)
            {
                if (!o.Properties.ContainsKey(key)) return false;

                ProtobufMessage self = Properties[key];
                ProtobufMessage other = o.Properties[key];
                
                // Null and non-null values under the same kind are unequal; two nulls match.
                if ((self != null) != (other != null)) return false;
                
                if (self != null && !self.Equals(other)) return false;
            }
            
            return true;
        }

        public override int GetHashCode()
        {
            int hash = 0;
            var keys = Properties.Keys.ToList();
            // Sorting makes the hash independent of insertion order, matching Equals; Glass then
            // Chain and Chain then Glass hash the same.
            keys.Sort();
            foreach (var type in keys)
            {
                hash = hash * 397 ^ Convert.ToInt32(type);
                // A kind whose value is null adds only its own number to the hash.
                if (Properties[type] != null)
                {
                    hash = hash * 397 ^ Properties[type].GetHashCode();
                }
            }
            return hash;
        }
    }
}
