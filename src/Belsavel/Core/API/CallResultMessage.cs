/*
 * Protobuf result section of a response that carries one flag, clearLocalData.
 */
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Core.API
{
    [ProtoContract]
    public class CallResultMessage : ProtobufMessage
    {
        [ProtoMember(1)]
        public bool clearLocalData;
    }
}
