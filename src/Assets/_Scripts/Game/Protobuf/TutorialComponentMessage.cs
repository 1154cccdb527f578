/*
 * Position shared by the tutorial arrow, dialog and spotlight messages, stored as floats
 * separately for portrait and landscape layouts.
 */
using System;

using ProtoBuf;

using Belsavel.Core.Protobuf;

namespace Belsavel.Game
{
	[SerializableAttribute]
	[ProtoContractAttribute()]
	public class  TutorialComponentMessage : ProtobufMessage
	{

		[ProtoMemberAttribute(1)]
		public float portraitX;

		[ProtoMemberAttribute(2)]
		public float portraitY;

		[ProtoMemberAttribute(3)]
		public float landscapeX;

		[ProtoMemberAttribute(4)]
		public float landscapeY;
	}
}
