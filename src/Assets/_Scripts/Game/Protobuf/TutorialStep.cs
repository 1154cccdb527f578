/*
 * One tutorial step: the action the player must take, the components to show, and a delay. It also
 * says what to highlight (slots, slot property types, tile property types) and carries flags for
 * graying out the board and highlighting targeting. The constructor creates every reference member
 * empty, so a new step has no null action, component set or highlight list.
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
	public class  TutorialStepMessage : ProtobufMessage
	{
        [ProtoMemberAttribute(1)]
        public TutorialActionMessage action;

        [ProtoMemberAttribute(2)]
        public TutorialComponentsMessage components;

        [ProtoMemberAttribute(3)]
        public float delay;

        [ProtoMemberAttribute(4)]
        public List<TileSlotMessage> slotsToHighlight;

        [ProtoMemberAttribute(5)]
        public List<TileSlotPropertyType> slotPropertiesToHighlight;

        [ProtoMemberAttribute(6)] 
        public List<TilePrimaryPropertyType> tilePropertiesToHighlight;
        
        [ProtoMemberAttribute(7)]
        public bool grayOutBoard;

        [ProtoMemberAttribute(8)]
        public bool highlightTargeting;

        public TutorialStepMessage() {
            action = new TutorialActionMessage();
            components = new TutorialComponentsMessage();
            slotsToHighlight = new List<TileSlotMessage>();
            slotPropertiesToHighlight = new List<TileSlotPropertyType>();
            tilePropertiesToHighlight = new List<TilePrimaryPropertyType>();
        }
	}
}
