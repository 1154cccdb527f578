/*
 * Tutorial payload giving the x and y of the single slot a boost is to be used on.
 */
using System;

using ProtoBuf;

using Belsavel.Core.Protobuf;

namespace Belsavel.Game
{
	[SerializableAttribute]
	[ProtoContractAttribute()]
	public class  TutorialActionUseBoostOnSlotMessage : ProtobufMessage
	{
        [ProtoMemberAttribute(1)]
        public int slotX;

        [ProtoMemberAttribute(2)]
        public int slotY;
	}
}
