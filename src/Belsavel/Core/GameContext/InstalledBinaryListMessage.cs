/*
 * Protobuf message holding an array of ids at tag 1 and an IntToIntDictionaryMessage at tag 2,
 * also marked Serializable.
 */
using System;
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Core.GameContext
{
    [Serializable]
    [ProtoContract]
    public class InstalledBinaryListMessage : ProtobufMessage
    {
        [ProtoMember(1)]
        public int[] ids;

        [ProtoMember(2)]
        public IntToIntDictionaryMessage idToUserLevelMap;
    }
}
