/*
 * Tutorial swap payload: the x/y board coordinates of the two slots whose tiles are to be swapped.
 */
using System;

using ProtoBuf;

using Belsavel.Core.Protobuf;

namespace Belsavel.Game
{
	[SerializableAttribute]
	[ProtoContractAttribute()]
	public class  TutorialActionSwapMessage : ProtobufMessage
	{
        [ProtoMemberAttribute(1)]
        public int slot1X;

        [ProtoMemberAttribute(2)]
        public int slot1Y;

        [ProtoMemberAttribute(3)]
        public int slot2X;

        [ProtoMemberAttribute(4)]
        public int slot2Y;
	}
}
