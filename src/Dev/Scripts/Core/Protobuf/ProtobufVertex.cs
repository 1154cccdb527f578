/*
 * Base for three-component messages whose x, y and z fields are registered with protobuf-net's
 * default runtime model as field numbers 1 to 3. Unlike the list and dictionary bases, its
 * InitSerializer takes only the type and no dynamic flag.
 */
using System;

using ProtoBuf;
using ProtoBuf.Meta;

namespace Belsavel.Core.Protobuf
{
  public abstract class ProtobufVertex<T> : ProtobufMessage
  {
    public T x, y, z;

    protected ProtobufVertex() : base() { }

    protected static void InitSerializer(Type type)
    {
      RuntimeTypeModel model = RuntimeTypeModel.Default;
      MetaType metaType = model.Add(type, true);

      // define serialized values
      metaType.AddField(1, "x", typeof(T), typeof(T));
      metaType.AddField(2, "y", typeof(T), typeof(T));
      metaType.AddField(3, "z", typeof(T), typeof(T));
    }
  }
}
