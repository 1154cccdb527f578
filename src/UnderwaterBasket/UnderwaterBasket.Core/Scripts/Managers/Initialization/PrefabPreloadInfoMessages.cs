/*
 * Protobuf contracts for prefab preload settings: a string-keyed map of preload info, each holding
 * its entry list and two timing values.
 */
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Core.Initialization
{
[ProtoContract]
public class PrefabPreloadInfoMessage : ProtobufMessage
{
    /// <summary>
    /// The ProtoMember numbers are the wire tags, so changing one stops older serialized data from
    /// mapping to this field.
    /// </summary>
    [ProtoMember(1)]
    public PreloadedPrefabEntryMessage[] preloadedPrefabEntries = {};

    [ProtoMember(2)]
    public int amortizeOverMiliseconds;

    [ProtoMember(3)]
    public int delayMiliseconds;
}

[ProtoContractTemplate]
public class PrefabPreloadMapMessage : ProtobufDictionary<string, PrefabPreloadInfoMessage>
{
}

[ProtoContract]
public class PreloadedPrefabEntryMessage : ProtobufMessage
{
    [ProtoMember(1)]
    public string prefabName;

    [ProtoMember(2)]
    public int preloadedAmount;
}

}
