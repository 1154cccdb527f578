/*
 * Declares concrete protobuf message types. The dictionary messages build on ProtobufDictionary
 * and carry ProtoContractTemplate, so their layout is registered at runtime. StringArrayMessage
 * and Vector3Message use ordinary ProtoContract attributes.
 */
using System;
using UnityEngine;
using ProtoBuf;
using System.Collections.Generic;

namespace Belsavel.Core.Protobuf
{
  #region dictionary types

  /**
   * Dictionaries
   */
  [Serializable]
  [ProtoContractTemplate] public class StringToIntDictionaryMessage : ProtobufDictionary<string, int> { }
  [Serializable]
  [ProtoContractTemplate] public class StringToFloatDictionaryMessage : ProtobufDictionary<string, float> { }
  [Serializable]
  [ProtoContractTemplate] public class IntToIntDictionaryMessage : ProtobufDictionary<int, int> {
    public IntToIntDictionaryMessage() : base() {}
    /// <summary>
    /// The copy constructors build a new dictionary, so later changes to the source dictionary do
    /// not reach this message.
    /// </summary>
    public IntToIntDictionaryMessage(IntToIntDictionaryMessage other) : base() {
      data = new Dictionary<int, int>(other.data);
    }
    public IntToIntDictionaryMessage(Dictionary<int, int> other) : base() {
      data = new Dictionary<int, int>(other);
    }
  }
  [Serializable]
  [ProtoContractTemplate] public class IntToFloatDictionaryMessage : ProtobufDictionary<int, float> {
    public IntToFloatDictionaryMessage() : base() {}
    public IntToFloatDictionaryMessage(IntToFloatDictionaryMessage other) : base() {
      data = new Dictionary<int, float>(other.data);
    }
    public IntToFloatDictionaryMessage(Dictionary<int, float> other) : base() {
      data = new Dictionary<int, float>(other);
    }
  }

  [Serializable]
  [ProtoContractTemplate] public class StringToStringDictionaryMessage : ProtobufDictionary<string, string> { }
  [Serializable]
  [ProtoContractTemplate] public class IntToStringDictionaryMessage : ProtobufDictionary<int, string> { }
  
  /// <summary>
  /// Each value is a StringArrayMessage, so a key maps to a whole wrapped string array.
  /// </summary>
  [Serializable]
  [ProtoContractTemplate] public class IntToStringArrayDictionaryMessage : ProtobufDictionary<int, StringArrayMessage> { }

  #endregion

  #region list types

  /**
   * Lists (protobuf doesn't serialize simple lists, so need to wrap the array
   */
  [Serializable]
  [ProtoContract] public class StringArrayMessage : ProtobufMessage {
    /// <summary>
    /// The number in ProtoMember is the wire tag. Changing it makes data written earlier unreadable
    /// into this field.
    /// </summary>
    [ProtoMember(1)] public string[] data;
  }
  #endregion

  #region other types
  [Serializable]
  [ProtoContract] public class Vector3Message : ProtobufMessage
  {
    /// <summary>
    /// Tags 1 to 3 fix the wire layout of x, y and z.
    /// </summary>
    [ProtoMember(1)] public float x;
    [ProtoMember(2)] public float y;
    [ProtoMember(3)] public float z;

    /// <summary>
    /// A new Vector3 is built on each read, so changing the returned value does not change the
    /// message.
    /// </summary>
    public Vector3 Vec3 { get { return new Vector3(x, y, z);} }
  }

  #endregion
}
