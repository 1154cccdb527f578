/*
 * Describes one board slot for protobuf: coordinates and tile live in the nested TileSlotMessage,
 * beside the slot type, three flags and the slot-level properties. The copy constructor builds new
 * tile and properties objects instead of sharing the source's, while Equals and GetHashCode
 * compare field values, so two separately built slots with the same content match.
 * AppTileSlotMessageList applies the same value comparison to a whole ordered list of slots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;
using UnityEngine;
using Belsavel.Core;
using Core.ITS;
using Core;
using Belsavel.Puzzle;
using Belsavel.StaticData;
using Constants = Belsavel.StaticData.Constants;

namespace Belsavel.Game
{
    [ProtoContract]
    public class AppTileSlotMessage : Belsavel.Core.Protobuf.ProtobufMessage, ITileSlotMessage
    {
        [ProtoMember(1)]
        public TileSlotMessage tileSlot;

        [ProtoMember(2)]
        public TileSlot.Type type;

        [ProtoMember(3)]
        public bool dontFill;

        [ProtoMember(4)]
        public TileSlotPropertiesMessage properties;

        [ProtoMember(5)]
        public bool noBossToss;

        [ProtoMember(6)]
        public bool deprioritizeFirework;

        [ProtoMember(7)]
        public bool noSplitter;

        /// <summary>
        /// Creates both nested messages up front because Equals and GetHashCode call methods on
        /// tileSlot and properties directly and expect them to be non-null.
        /// </summary>
        public AppTileSlotMessage()
        {
            this.tileSlot = new TileSlotMessage();
            this.properties = new TileSlotPropertiesMessage();
        }

        /// <summary>
        /// Chains to this() so tileSlot exists before the coordinates are written into it.
        /// </summary>
        public AppTileSlotMessage(AppTileSlotMessage other) : this()
        {
            tileSlot.x              = other.tileSlot.x;
            tileSlot.y              = other.tileSlot.y;
            type                    = other.type;
            dontFill                = other.dontFill;
            // The cast expects the source tile to be an AppTileMessage; a tile of another class
            // throws InvalidCastException here.
            tileSlot.tile           = new AppTileMessage((AppTileMessage)other.tileSlot.tile);
            properties              = new TileSlotPropertiesMessage(other.properties);
            noBossToss              = other.noBossToss;
            deprioritizeFirework    = other.deprioritizeFirework;
            noSplitter              = other.noSplitter;
        }

        /// <summary>
        /// Returns the stored instance, not a copy, so changes made through it alter this message.
        /// </summary>
        public Belsavel.Puzzle.TileSlotMessage TileSlot
        {
            get { return tileSlot; }
        }

        public override bool Equals(System.Object obj)
        {
            if (obj == null) return false;

            AppTileSlotMessage o = obj as AppTileSlotMessage;
            // Casting to object forces a plain reference null check that no overloaded == can
            // change.
            if ((object)o == null) return false;
            
            if (!tileSlot.Equals(o.tileSlot)                    ) return false;
            if (type                != o.type                   ) return false;
            if (dontFill            != o.dontFill               ) return false;
            if (!properties.Equals(o.properties)                ) return false;
            if (noBossToss          != o.noBossToss             ) return false;
            if (deprioritizeFirework != o.deprioritizeFirework  ) return false;
            if (noSplitter          != o.noSplitter             ) return false;

            return true;
        }

        public override int GetHashCode()
        {
            // Each step multiplies by 397 and then XORs the next field, since * binds tighter than
            // ^; bools become 0 or 1. Example: a tileSlot hash of 5 and a type that converts to 2
            // give 5*397 = 1985, then 1985 ^ 2 = 1987.
            int hash = 0;
            hash = hash * 397 ^ tileSlot.GetHashCode();
            hash = hash * 397 ^ Convert.ToInt32(type);
            hash = hash * 397 ^ Convert.ToInt32(dontFill);
            hash = hash * 397 ^ properties.GetHashCode();
            hash = hash * 397 ^ Convert.ToInt32(noBossToss);
            hash = hash * 397 ^ Convert.ToInt32(deprioritizeFirework);
            hash = hash * 397 ^ Convert.ToInt32(noSplitter);
            return hash;
        }
    };

    public class AppTileSlotMessageList : System.Collections.Generic.List<AppTileSlotMessage>
    {
        /// <summary>
        /// Copies the element references, so the new list shares its slot messages with the source
        /// sequence.
        /// </summary>
        public AppTileSlotMessageList(IEnumerable<AppTileSlotMessage> list) : base(list) { }

        public override bool Equals(System.Object obj)
        {
            if (obj == null) return false;

            // Accepts any List<AppTileSlotMessage>, so a plain list holding equal slots in the
            // same order also matches.
            List<AppTileSlotMessage> o = obj as List<AppTileSlotMessage>;
            if ((object)o == null) return false;

            if (Count != o.Count) return false;

            // Compares by position, so the same slots in a different order are unequal.
            for (int i = 0; i < Count; i++) {
                if (!this[i].Equals(o[i])) return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            // The hash depends on order, in line with Equals; an empty list hashes to 0.
            int hash = 0;
            foreach (AppTileSlotMessage item in this)
            {
                hash = hash * 397 ^ item.GetHashCode();
            }
            return hash;
        }
    };
}
