using UnityEngine;

using ProtoBuf;
using ProtoBuf.Meta;

using System;
using System.Reflection;

using Belsavel.Core;

namespace Belsavel.Core.Protobuf
{
  /**
   * Allows for use of protocontract templates. This removes the need for duplicated boilerplate code with protcontract
   * attribute. The intent of the ProtcontractTemplateAttribute is to eliminate the need for direct proto contracts for
   * derived classes with ProtobufMessage, ProtobufList, and ProtobufDictionary.
   *
   * Precomputing the serialization layout can greatly speed up serialization and deserialization
   * (http://stackoverflow.com/questions/1433890/how-to-speed-up-protobuf-deserialization).
   * 
   * The serialization layout cannot be precomputed on classes using the ProtoContractAttribute. It does not seem
   * to work if there are both fields with inheritance and serializeFields so this method manually sets some members
   * which already are handled, but would speed up serializtion.
   */
  public class ProtobufTemplateManager
  {
    /**
     * This should be called as a precomputation step in a "dummy scene", before any serialization happens.
     * See: http://stackoverflow.com/questions/1433890/how-to-speed-up-protobuf-deserialization
     */
    public static void InitSerialization()
    {
      // Must run before any template type is serialized. Only this assembly is scanned, so
      // template classes elsewhere are never registered.
      Assembly assembly = Assembly.GetAssembly(typeof(ProtobufTemplateManager));

      foreach (Type type in assembly.GetTypes())
      {
        // Inherited attributes count, so subclasses of a template class are visited too.
        object[] customAttributes = type.GetCustomAttributes(typeof(ProtoContractTemplate), true);
        if (customAttributes.Length > 0)
        {
          // the init serializer method is a static method defined on ProtobufMessage, ProtobufList, and ProtobufDictionary
          MethodInfo initSerializerMethod = type.BaseType.GetMethod("InitSerializer", BindingFlags.NonPublic | BindingFlags.Static);
          // Looked up only on the direct base type, without FlattenHierarchy. A template class
          // must therefore derive directly from the class declaring InitSerializer.
          if (initSerializerMethod == null) {
            Debug.LogWarning("BaseType for :" + type.FullName + " is not a template");
            continue;
          }

          // Check for a proto member attribute. This is not allowed on template classes because all serailization is
          // done via the metatype.
          object[] protoMembers = type.GetCustomAttributes(false);
          foreach( object member in protoMembers)
          {
            if (member.GetType() == typeof(ProtoMemberAttribute))
            {
              Debug.LogWarning("ProtoMember attribute found in class using ProtoContractTemplate. This field will be ignored.");
              // Only a warning; processing goes on.
              break;
            }
          }

          // Check for a proto contract member as well.
          if (type.GetCustomAttributes(typeof(ProtoContractAttribute), true).Length > 0 )
          {
            // A ProtoContract takes priority: the type is skipped and keeps its attribute-based
            // layout.
            Debug.LogWarning("ProtoContract attribute found in class using ProtoContractTemplate. Template will not be applied.");
            continue;
          }

          // Get the protocontract attribte and init the serializer for this class type.
          ProtoContractTemplate contractAttribute = (ProtoContractTemplate)customAttributes[0];
          // Static, so there is no target. The arguments are (Type, bool), so InitSerializer must
          // take exactly those.
          initSerializerMethod.Invoke(null, new object[]{ type, contractAttribute.IsDynamic} );
        }
      }
    }
  }
}
