/*
 * Protobuf record that pairs a dropId with a numRolled count, tagged 1 and 2. The parameterless
 * constructor leaves both fields at zero.
 */
using System;

using ProtoBuf;

using Belsavel.Core.Protobuf;

namespace Belsavel.Loot
{
    [Serializable]
    [ProtoContract]
    public class UserLootTrackingMessage : ProtobufMessage
    {
        [ProtoMember(1)]
        public int dropId;
        [ProtoMember(2)]
        public int numRolled;

        public UserLootTrackingMessage()
        {
        }

        public UserLootTrackingMessage(int dropId, int numRolled)
        {
            this.dropId = dropId;
            this.numRolled = numRolled;
        }
    }
}
