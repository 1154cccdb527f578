/*
 * Protobuf dictionary message types for user stats, mapping each stat name to a dictionary of
 * subkey names and long values; the first type is marked obsolete as an error, so any use fails to
 * compile.
 */
using System;
using Belsavel.Core.Protobuf;

namespace Belsavel.UserStat
{
[ProtoContractTemplate(true)]

[Obsolete ("Use SharedUserStatsDictionaryMessage instead", true)]
[Serializable]
public class UserStatDictionaryMessage : ProtobufDictionary<string, UserStatSubkeyDictionaryMessage>
{
}

[ProtoContractTemplate]

[Serializable]
public class UserStatSubkeyDictionaryMessage : ProtobufDictionary<string, long>
{
}

[ProtoContractTemplate]

[Serializable]
public class SharedUserStatDictionaryMessage : ProtobufDictionary<string, UserStatSubkeyDictionaryMessage>
{
}

}
