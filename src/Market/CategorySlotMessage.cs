/*
 * Protobuf message for one category slot, with its category ids, name, image string and
 * category/subcategory pairs, tagged 1 to 4.
 */
using System;

using ProtoBuf;

using Belsavel.Core.Protobuf;

namespace Belsavel.Market
{
    [Serializable]
    [ProtoContract]
    public class CategorySlotMessage : ProtobufMessage
    {
        [ProtoMember(1)]
        public int[] category;
        [ProtoMember(2)]
        public string name;
        [ProtoMember(3)]
        public string image;
        [ProtoMember(4)]
        public CategorySubcategoryPairMessage[] categorySubcategoryPairs;
    }
}
