/*
 * Loot entry record holding the level range it applies to and the loot pool keys rolled for it;
 * maxLevel 0 means no upper bound.
 */
using System;
using ProtoBuf;
using Belsavel.Core.Protobuf;

namespace Belsavel.Loot
{
    [ProtoContract]
    [System.Serializable]
    public class LootEntryMessage : ProtobufMessage
    {
        [ProtoMember(1)]
        public string entryKey;

        [ProtoMember(2)]
        public int minLevel;

        [ProtoMember(3)]
        public int maxLevel;

        [ProtoMember(4)]
        public string[] lootPoolKeys;

    }
}
