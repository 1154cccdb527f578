using ProtoBuf;
using ProtoBuf.Meta;

using System;
using System.Collections.Generic;

using UnityEngine;

using Belsavel.Core;
using Belsavel.Core.Protobuf.Meta;

namespace Belsavel.Core.Protobuf
{
  /**
  * Intended to replace ProtoDictionary. Note, do not serialize using ProtoContractAttribute. The fields will not be serialized properly.
  * Instead create a concrete message containing a concrete dictionary for each type that needs to be serialized. See
  * ProtobufTemplateTests for an example of how to create multiple ProtobufDictionary types.
  */
  public abstract class ProtobufDictionary<K, V> : ProtobufMessage, ISerializationCallbackReceiver
  {
    /// <summary>
    /// keys and values are the serialized form, kept as parallel arrays for both Unity and
    /// protobuf. data is the live form and is rebuilt from them after each deserialize.
    /// </summary>
    [SerializeField]
    protected K[] keys;
    [SerializeField]
    protected V[] values;
 
    [SerializeField]
    public Dictionary<K,V> data = new Dictionary<K, V>();

    protected ProtobufDictionary() {}

    /// <summary>
    /// Found by name through reflection in ProtobufTemplateManager and invoked with the concrete
    /// type, so the name, static non-public access and (Type, bool) signature must stay.
    /// </summary>
    protected static void InitSerializer(Type type, bool isDynamic)
    {
      RuntimeTypeModel model = RuntimeTypeModel.Default;
      // The callback names must match the methods below exactly, including the spelling
      // BeforeProtbufSerialize. Fields 1 and 2 are the wire layout; renumbering breaks stored
      // data.
      MetaType metaType = model.Add(type, true);
      // add defines the callbacks
      metaType.SetCallbacks("BeforeProtbufSerialize", string.Empty, string.Empty, "AfterProtobufDeserialize");
 
      // define serialized keys
      ValueMember keyMember = metaType.AddField(1, "keys", typeof(K[]), typeof(K[]));
 
      // define serialized values
      ValueMember valueMember = metaType.AddField(2, "values", typeof(V[]), typeof(V[]));

      // setting these is required to prevent duplication of values after a call to deserialize
      keyMember.OverwriteList = true;
      valueMember.OverwriteList = true;

      // Allow for dynamic serialization of the type. This is required for inplace serialization of the value member.
      valueMember.DynamicType = isDynamic;
    }
 
    /// <summary>
    /// Called by the protobuf serializer just before serialization
    /// </summary>
    public void OnBeforeSerialize()
    {
      data.CopyTo(out keys, out values);
    }
 
    /// <summary>
    /// Called by the protobuf serializer just after deserialization
    /// </summary>
    public void OnAfterDeserialize()
    {
      // Cleared first so keys missing from the arrays don't survive.
      data.Clear();
      data.CopyFrom(keys, values);
    }

    /**
     * Called via reflection when the type is loaded for serialization
     */
    protected void AfterProtobufDeserialize() {
      data.Clear();
      data.CopyFrom(keys, values);
    }

    /**
     * Called via reflection when the type is loaded for serialization
     */
    protected void BeforeProtbufSerialize() {
      data.CopyTo(out keys, out values);
    }

    /**
     * Overrides the base patch method to merge in the dictionary values from a
     * Protobuf Dictionary.
     */
    protected override void Patch(ProtobufMessage patchMessage) {
      // patchMessage must be the same dictionary type. Its entries are applied one by one, and
      // keys it lacks are left as they are.
      ProtobufDictionary<K, V> typedMessage = patchMessage as ProtobufDictionary<K, V>;

      foreach(var kvp in typedMessage.data)
      {
        this.data.Update(kvp);
      }
    }
  }
}
