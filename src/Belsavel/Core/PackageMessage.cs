/*
 * Protobuf contract for one content package: its bundle names, name, priority and minimum level.
 */
using System.Collections.Generic;
using ProtoBuf;
using Belsavel.Core.Protobuf;

namespace Belsavel.Core {

    [ProtoContract]
    public class PackageMessage : ProtobufMessage
    {
        /// <summary>
        /// The member numbers are the wire tags; renumbering them breaks reading messages that were
        /// already serialized.
        /// </summary>
        [ProtoMember(1)]
        public List<string> bundles;

        [ProtoMember(2)]
        public string name;

        [ProtoMember(3)]
        public int priority;

        [ProtoMember(4)]
        public int minLevel;

        /// <summary>
        /// A parameterless constructor so the serializer can create instances.
        /// </summary>
        public PackageMessage()
        {
            
        }

        public PackageMessage(List<string> bundles, string name, int priority, int minLevel)
        {
            this.bundles = bundles;
            this.name = name;
            this.priority = priority;
            this.minLevel = minLevel;
        }
    }
}
