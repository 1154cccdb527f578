/*
 * One vignette script entry: an int character position, a float delay and the script text,
 * serialised under tags 1 to 3.
 */
using System;

using ProtoBuf;

using Belsavel.Core.Protobuf;
using Belsavel.Puzzle;

namespace Belsavel.Game
{
	[SerializableAttribute]
	[ProtoContractAttribute()]
	public class  WorldMapVignetteScriptMessage : ProtobufMessage
	{
        [ProtoMemberAttribute(1)]
        public int characterPosition;

        [ProtoMemberAttribute(2)]
        public float delay;

        [ProtoMemberAttribute(3)]
        public string script;
	}
}
