using ProtoBuf;
using ProtoBuf.Meta;
using System;
using System.Reflection;

namespace Belsavel.Core.Protobuf.Meta
{
  /**
   * Wraps an underlying object to provide reflection functionality. The underlying object can be a field or a property.
   * The metafields get the underlying metatype and provide an accessor, abstracting how the field is accessed away from
   * the client.
   *
   * field: C# field reference
   * property: reference to the C# getter/setter
   *
   */
  public class MetaFieldInfo
  {
    /// <summary>
    /// At most one of these is set, and a field takes precedence over a property with the same
    /// name.
    /// </summary>
    FieldInfo _fieldInfo;
    PropertyInfo _propertyInfo;

    ValueMember _protobufInfo;

    public MetaFieldInfo(ValueMember protobufInfo) {
      Type fieldType = protobufInfo.ParentType;
      // Public and non-public instance members are searched. Private members declared on a base
      // class of ParentType are not found by this lookup.
      BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public;

      this._fieldInfo = protobufInfo.ParentType.GetField(protobufInfo.Member.Name, flags);

      if (_fieldInfo == null) {
        this._propertyInfo = fieldType.GetProperty(protobufInfo.Member.Name, flags);
      }

      this._protobufInfo = protobufInfo;
    }

    /**
     * Type is predefined as a member of the value object... isn't currently used for anything though
     */
    public Type GetFieldType() {
      return this._protobufInfo.MemberType;
    }

    /**
     * Name is a member of the value object as well
     */
    public string GetFieldName() {
      return this._protobufInfo.Member.Name;
    }

    /**
     * depending on the type of the underlying object, access the object using the corresponding
     * getter.
     */
    public object GetValue(object obj) {
      if (_fieldInfo != null) {
        return _fieldInfo.GetValue(obj);
      } else if (_propertyInfo != null) {
        return _propertyInfo.GetValue(obj, null);
      } else {
        // Reached when neither a field nor a property was found at construction.
        throw new MissingFieldException(obj.GetType().Name, this.GetFieldName());
      }
    }

    /**
     * depending on the type of the underlying object, access the object using the corresponding
     * setter.
     */
    public void SetValue(object obj, object value) {
      if (_fieldInfo != null) {
        _fieldInfo.SetValue(obj, value);
      } else if (_propertyInfo != null) {
        // Passes null index arguments, so only non-indexed properties can be set.
        _propertyInfo.SetValue(obj, value, null);
      } else {
        throw new MissingFieldException(obj.GetType().Name, this._protobufInfo.Member.Name);
      }
    }
  }
}
