/*
 * Tutorial arrow: a position block plus separate arrow directions for portrait and landscape. The
 * constructor fills in component, so a newly built arrow never has it null.
 */
using System;

using ProtoBuf;

using Belsavel.Core.Protobuf;

namespace Belsavel.Game
{
	[SerializableAttribute]
	[ProtoContractAttribute()]
	public class  TutorialComponentArrowMessage : ProtobufMessage
	{
		[ProtoMemberAttribute(1)]
		public TutorialComponentMessage component;

		[ProtoMemberAttribute(2)]
		public ArrowDirection portraitDirection;

		[ProtoMemberAttribute(3)]
		public ArrowDirection landscapeDirection;

		public TutorialComponentArrowMessage() {
			component = new TutorialComponentMessage ();
		}
	}
}
