/*
 * API request message for the "unlockAllLevels" call; the constructor sets the required request
 * field, so every instance built with it carries the call name.
 */
using Belsavel.Core.API;
using ProtoBuf;

namespace Belsavel.Levels
{
    [ProtoContract]
    public class UnlockAllLevelsMessage : Belsavel.Core.Protobuf.ProtobufMessage, IAPIRequest, Belsavel.Core.ISerializableByteArray
    {
        public UnlockAllLevelsMessage()
        {
            RequestMessage = new RequestMessage("unlockAllLevels");
        }

        [ProtoMember(1, Name = "requestMessage", IsRequired = true)]
        public RequestMessage RequestMessage { get; set; }
    }
}
