/*
 * Holds an ordered list of integer regions for a chained slot. The copy constructor gives the copy
 * its own list, and equality and hashing compare the regions position by position.
 */
using ProtoBuf;
using System.Collections.Generic;
using Belsavel.Core;
using Core.ITS;
using System;
using System.Linq;
using Belsavel.Puzzle;

namespace Belsavel.Game
{
    [Serializable]
    [ProtoContract]
    public class TileSlotPropertyChainMessage : Belsavel.Core.Protobuf.ProtobufMessage
    {
        [ProtoMember(1)]
        public List<int> regions;

        public TileSlotPropertyChainMessage()
        {
            regions = new List<int>();
        }

        public TileSlotPropertyChainMessage(TileSlotPropertyChainMessage other)
        {
            // A new list, so adding to the copy's regions does not change the source.
            regions = new List<int>(other.regions);
        }

        public override bool Equals(System.Object obj)
        {
            if (obj == null) return false;

            TileSlotPropertyChainMessage o = obj as TileSlotPropertyChainMessage;
            if ((object)o == null) return false;

            // Checking length first also keeps the loop below from reading past the end of the
            // other list.
            if (regions.Count != o.regions.Count) return false;
            
            for (int i = 0; i < regions.Count; ++i) {
                if (regions[i] != o.regions[i]) return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            int hash = 0;
            // Order matters and an empty list hashes to 0. Example: [1, 2] gives 0*397 ^ 1 = 1,
            // then 1*397 ^ 2 = 399.
            foreach (var region in regions)
            {
                hash = hash * 397 ^ region;
            }
            return hash;
        }
    }
}
