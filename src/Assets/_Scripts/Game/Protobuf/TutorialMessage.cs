/*
 * A whole tutorial: the ordered steps, a seed, switches that disable the pause button, the replay
 * button and the end-game bonus, and the special tile types to disable. The constructor creates
 * both lists empty, so new instances can be appended to without null checks.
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
	public class  TutorialMessage : ProtobufMessage
	{
        [ProtoMemberAttribute(1)]
        public List<TutorialStepMessage> steps;

        [ProtoMemberAttribute(2)]
        public int seed;

        [ProtoMemberAttribute(3)]
        public bool disablePauseButton;

        [ProtoMemberAttribute(4)]
        public bool disableReplayButton;

        [ProtoMemberAttribute(5)]
        public bool disableEndGameBonus;

        [ProtoMemberAttribute(6)] 
        public List<SpecialTileType> disabledSpecialTileTypes;

        public TutorialMessage() {
            steps = new List<TutorialStepMessage>();
            disabledSpecialTileTypes = new List<SpecialTileType>();
        }
	}
}
