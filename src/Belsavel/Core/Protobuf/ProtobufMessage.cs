/*
 * Base class for protobuf-net messages, using the default runtime type model for serialization. It
 * offers byte-array round trips, deserializing either into a new object or into this instance, and
 * a patch operation that copies only the fields set in another message of a compatible type.
 */
using System;
using System.IO;
using ProtoBuf;
using ProtoBuf.Meta;
using Belsavel.Core.Protobuf.Meta;

namespace Belsavel.Core.Protobuf
{
    [Serializable]
    public abstract class ProtobufMessage : ISerializableByteArray
    {
        public virtual byte[] Serialize()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                RuntimeTypeModel.Default.Serialize(stream, this);
                return stream.ToArray();
            }
        }

        public static T Deserialize<T>(byte[] bytes) where T : ProtobufMessage
        {
            // Null input yields null instead of an empty message.
            if (bytes == null)
            {
                return null;
            }

            using (MemoryStream stream = new MemoryStream(bytes))
            {
                return (T)RuntimeTypeModel.Default.Deserialize(stream, null, typeof(T));
            }
        }

        public static ProtobufMessage Deserialize(Type type, byte[] bytes)
        {
            if (bytes == null)
            {
                return null;
            }

            using (MemoryStream stream = new MemoryStream(bytes))
            {
                return RuntimeTypeModel.Default.Deserialize(stream, null, type) as ProtobufMessage;
            }
        }

        public void Deserialize(byte[] bytes)
        {
            if (bytes == null)
            {
                return;
            }

            using (MemoryStream stream = new MemoryStream(bytes))
            {
                // Deserializes into this instance, so fields in the bytes are merged over existing
                // values.
                RuntimeTypeModel.Default.Deserialize(stream, this, GetType());
            }
        }

        public void TryPatch(ProtobufMessage patchMessage)
        {
            // The patch must be this message's runtime type or a subclass; anything else is
            // ignored silently.
            if (patchMessage == null || !GetType().IsInstanceOfType(patchMessage))
            {
                return;
            }

            Patch(patchMessage);
        }

        /// <summary>
        /// Copies each field that protobuf-net knows for this type from the patch when it counts as
        /// set, so a patch cannot reset a value-type field to its default: a patch count of 0
        /// leaves the existing count, while 5 overwrites it.
        /// </summary>
        protected virtual void Patch(ProtobufMessage patchMessage)
        {
            MetaType metaType = RuntimeTypeModel.Default[GetType()];
            foreach (ValueMember member in metaType.GetFields())
            {
                MetaFieldInfo field = new MetaFieldInfo(member);
                object value = field.GetValue(patchMessage);
                if (IsSet(value, field.GetFieldType()))
                {
                    field.SetValue(this, value);
                }
            }
        }

        /// <summary>
        /// Null is unset; value types are unset at their default, such as 0 or false; any non-null
        /// reference, including an empty string, counts as set.
        /// </summary>
        private static bool IsSet(object value, Type type)
        {
            if (value == null)
            {
                return false;
            }

            if (type.IsValueType)
            {
                return !value.Equals(Activator.CreateInstance(type));
            }

            return true;
        }

        /// <summary>
        /// Registers the type with the default runtime model, applying default behaviour.
        /// </summary>
        protected static void InitSerializer(Type type, bool isDynamic)
        {
            RuntimeTypeModel.Default.Add(type, true);
        }
    }
}
