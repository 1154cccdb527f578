/*
 * Tutorial action payload naming the bonus the player must select.
 */
using System;

using ProtoBuf;

using Belsavel.Core.Protobuf;

namespace Belsavel.Game
{
	[SerializableAttribute]
	[ProtoContractAttribute()]
	public class  TutorialActionSelectBoostMessage : ProtobufMessage
	{
		[ProtoMemberAttribute(1)]
		public BonusType bonusType;	
	}
}
