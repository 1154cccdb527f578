/*
 * Protobuf record that ties an item loot rule to a change event name. It holds optional quest,
 * time and level conditions and the loot entry keys the rule grants; ItemLoot treats zero times
 * and levels as no bound.
 */
using System;
using ProtoBuf;
using Belsavel.Core.Protobuf;

namespace Belsavel.Loot
{
    [ProtoContract]
    [System.Serializable]
    public class ItemLootMessage : ProtobufMessage
    {
        [ProtoMember(1)]
        public int id;

        [ProtoMember(2)]
        public int itemId;

        [ProtoMember(3)]
        public int secondaryItemId;

        [ProtoMember(4)]
        public String changeEvent;

        [ProtoMember(5)]
        public int[] activeQuestIds;

        [ProtoMember(6)]
        public Int32 startTime;

        [ProtoMember(7)]
        public Int32 endTime;

        [ProtoMember(8)]
        public Int32 minLevel;

        [ProtoMember(9)]
        public Int32 maxLevel;

        [ProtoMember(10)]
        public String[] lootEntryKeys;
    }
}
