/*
 * Attribute attaching a single value to a field or property.
 */
using System;

namespace Belsavel.Core.Protobuf
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class S8ServerDefaultValueAttribute : Attribute
    {
        public S8ServerDefaultValueAttribute(object value)
        {
            Value = value;
        }

        public object Value { get; private set; }
    }
}
