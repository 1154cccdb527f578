/*
 * Protobuf message that pairs a category id with a subcategory id, tagged 1 and 2. It has an empty
 * constructor and a constructor that sets both fields.
 */
using System;

using ProtoBuf;

using Belsavel.Core.Protobuf;

namespace Belsavel.Market
{
    [Serializable]
    [ProtoContract]
    public class CategorySubcategoryPairMessage : ProtobufMessage
    {
        [ProtoMember(1)]
        public int category;
        [ProtoMember(2)]
        public int subcategory;

        public CategorySubcategoryPairMessage()
        {
        }

        public CategorySubcategoryPairMessage(int inCategory, int inSubcategory)
        {
            category = inCategory;
            subcategory = inSubcategory;
        }
    }
}
