/*
 * Protobuf header shared by the API requests: the method name, two optional strings and an array
 * of change events. A call is blocking only when ct equals kBlockingCallType, and StormAPI
 * piggybacks change events only onto blocking calls.
 */
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Core.API
{
    [ProtoContract]
    public class RequestMessage : ProtobufMessage
    {
        public const string kBlockingCallType = "b";

        public RequestMessage()
        {
        }

        public RequestMessage(string method) : this()
        {
            this.method = method;
        }

        [ProtoMember(1, IsRequired = true)]
        public string method;

        [ProtoMember(2)]
        public string vsdrf;

        [ProtoMember(3)]
        public string ct;

        /// <summary>
        /// OverwriteList makes deserialization replace the array instead of appending to an
        /// existing one.
        /// </summary>
        [ProtoMember(4, OverwriteList = true)]
        public SelfDescribingProtobufMessage[] changeEvents;

        public bool IsBlockingCall
        {
            get
            {
                return ct == kBlockingCallType;
            }
        }
    }
}
