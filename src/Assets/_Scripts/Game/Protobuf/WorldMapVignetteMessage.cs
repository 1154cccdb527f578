/*
 * World-map vignette: a level id, animation names and scripts. Only animationNames is created by
 * the constructor, so scripts stays null on a new instance until assigned.
 */
using System;
using System.Collections.Generic;

using ProtoBuf;

using Belsavel.Core.Protobuf;
using Belsavel.Puzzle;

namespace Belsavel.Game
{
	[SerializableAttribute]
	[ProtoContractAttribute()]
	public class  WorldMapVignetteMessage : ProtobufMessage
	{
        [ProtoMemberAttribute(1)]
        public int levelId;

        [ProtoMemberAttribute(2)]
        public List<string> animationNames;

        [ProtoMemberAttribute(3)]
        public List<WorldMapVignetteScriptMessage> scripts;

        public WorldMapVignetteMessage() {
            animationNames = new List<string>();
        }
	}
}
