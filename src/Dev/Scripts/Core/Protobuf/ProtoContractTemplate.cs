/*
 * Marks a class or struct whose protobuf layout is registered at runtime. IsDynamic stays false
 * unless the bool constructor sets it.
 */
using System;

namespace Belsavel.Core.Protobuf
{
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
  public class ProtoContractTemplate : Attribute
  {
    public ProtoContractTemplate() {}

    public ProtoContractTemplate(bool isDynamic)
    {
      IsDynamic = isDynamic;
    }

    public bool IsDynamic { get; private set; }
  }
}
