/*
 * Base for protobuf messages that wrap a single array. The concrete type is registered with
 * protobuf-net's default runtime model rather than through attributes.
 */
using UnityEngine;

using ProtoBuf;
using ProtoBuf.Meta;

using System;

using Belsavel.Core;
using Belsavel.Core.Protobuf.Meta;

namespace Belsavel.Core.Protobuf
{
  public abstract class ProtobufList<T> : ProtobufMessage
  {
    public T[] values;

    protected ProtobufList() : base() { }

    protected static void InitSerializer(Type type, bool isDynamic)
    {
      RuntimeTypeModel model = RuntimeTypeModel.Default;
      MetaType metaType = model.Add(type, true);

      // define serialized values
      ValueMember valueMember = metaType.AddField(1, "values", typeof(T[]), typeof(T[]));

      // OverwriteList makes deserialization replace the array instead of appending to values
      // already present. DynamicType follows the caller's flag.
      valueMember.OverwriteList = true;
      valueMember.DynamicType = isDynamic;
    }
  }
}
