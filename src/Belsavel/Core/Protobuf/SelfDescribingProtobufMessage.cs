/*
 * Envelope message holding another message's type name and serialized bytes, so the receiver can
 * rebuild the inner object without knowing its type in advance. The wrapped message is serialized
 * into data just before the envelope itself is serialized, and GetContainedMessage resolves the
 * name to a ProtobufMessage subclass to deserialize it. The name-to-type table is built once,
 * lazily, under a static lock.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ProtoBuf;

namespace Belsavel.Core.Protobuf
{
    [Serializable]
    [ProtoContract]
    public class SelfDescribingProtobufMessage : ProtobufMessage
    {
        private static readonly object _typesLock = new object();
        private static Dictionary<string, Type> _typesByName;

        [ProtoMember(1)]
        public string type;

        [ProtoMember(2)]
        public byte[] data;

        /// <summary>
        /// Held only on the sending side; after deserialization it is null and the payload lives in
        /// data.
        /// </summary>
        private ISerializableByteArray _message;

        public SelfDescribingProtobufMessage()
        {
        }

        public SelfDescribingProtobufMessage(ISerializableByteArray message)
        {
            if (message == null)
            {
                // A null message leaves both type and data empty, so GetContainedMessage returns
                // null.
                return;
            }

            type = message.GetType().FullName;
            _message = message;
        }

        /// <summary>
        /// Fills data from the wrapped message immediately before protobuf-net serializes this
        /// envelope.
        /// </summary>
        [ProtoBeforeSerialization]
        private void SerializeContainedMessage()
        {
            if (_message != null)
            {
                data = _message.Serialize();
            }
        }

        /// <summary>
        /// Returns null when the name cannot be resolved; missing data is treated as an empty
        /// payload.
        /// </summary>
        public ISerializableByteArray GetContainedMessage()
        {
            Type messageType = FindType(type);
            if (messageType == null)
            {
                return null;
            }

            return Deserialize(messageType, data ?? new byte[0]);
        }

        /// <summary>
        /// Scans only the assembly that defines ProtobufMessage for concrete,
        /// non-generic-definition subclasses. Full names overwrite freely; short names keep the
        /// first type seen, so two types with the same short name resolve by short name to
        /// whichever came first.
        /// </summary>
        private static Type FindType(string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
            {
                return null;
            }

            lock (_typesLock)
            {
                if (_typesByName == null)
                {
                    _typesByName = new Dictionary<string, Type>();
                    foreach (Type candidate in Assembly.GetAssembly(typeof(ProtobufMessage)).GetTypes())
                    {
                        if (!typeof(ProtobufMessage).IsAssignableFrom(candidate) || candidate.IsAbstract || candidate.IsGenericTypeDefinition)
                        {
                            continue;
                        }

                        _typesByName[candidate.FullName] = candidate;
                        if (!_typesByName.ContainsKey(candidate.Name))
                        {
                            _typesByName[candidate.Name] = candidate;
                        }
                    }
                }

                Type found;
                _typesByName.TryGetValue(typeName, out found);
                return found;
            }
        }
    }
}
