/*
 * Tutorial dialog: a position block and the text to show. The constructor creates an empty
 * position block, so it is not null on new instances.
 */
using System;

using ProtoBuf;

using Belsavel.Core.Protobuf;

namespace Belsavel.Game
{
	[SerializableAttribute]
	[ProtoContractAttribute()]
	public class  TutorialComponentDialogMessage : ProtobufMessage
	{
		[ProtoMemberAttribute(1)]
		public TutorialComponentMessage component;

		[ProtoMemberAttribute(2)]
		public string text;

		public TutorialComponentDialogMessage() {
			component = new TutorialComponentMessage ();
		}
	}
}
