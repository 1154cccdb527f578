/*
 * Shared header for every change event, holding a version and a time read from TimeUtils.Now when
 * the object is built.
 */
using Belsavel.Core.Protobuf;
using System;
using ProtoBuf;

namespace Belsavel.Core.ChangeEvents
{
    [ProtoContract]
    public class ChangeEventMessage : ProtobufMessage
    {
        public ChangeEventMessage()
        {
            this.version = 0;
            this.time = TimeUtils.Now;
        }

		public override byte[] Serialize()
		{
            // The constructor sets version to 0, so a header whose version was never assigned
            // cannot be serialized through this method.
            if (0 == version)
            {
                throw new MissingFieldException("ChangeEventMessage", "version");
            }
            return base.Serialize ();
		}


        [ProtoMember(1)]
        public uint version;

        [ProtoMember(2)]
        public long time;
    }
}
