/*
 * Tutorial action stored as a type tag plus three optional sub-messages; only the one matching
 * actionType is meant to be read. Action reads the active sub-message, and SetAction sets the tag
 * and then stores the sub-message in the matching field.
 */
using System;

using ProtoBuf;

using Belsavel.Core.Protobuf;

namespace Belsavel.Game
{
	[SerializableAttribute]
	[ProtoContractAttribute()]
	public class  TutorialActionMessage : ProtobufMessage
	{
        [ProtoMemberAttribute(1)]
        public TutorialActionType actionType;

        [ProtoMemberAttribute(2)]
        public TutorialActionSwapMessage swap;

        [ProtoMemberAttribute(3)]
        public TutorialActionSelectBoostMessage selectBoost;
        
        [ProtoMemberAttribute(4)]
        public TutorialActionUseBoostOnSlotMessage useBoostOnSlot;

        public TutorialActionMessage() {
        }

        /// <summary>
        /// Returns null for any action type other than the three handled.
        /// </summary>
        public ProtobufMessage Action() {
            switch (actionType) {
                case TutorialActionType.Swap:
                    return swap;
                case TutorialActionType.SelectBoost:
                    return selectBoost;
                case TutorialActionType.UseBoostOnSlot:
                    return useBoostOnSlot;
                default:
                    return null;
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException if message is not the class that matches
        /// actionType_. Sub-messages set earlier are left in place, so they stay serialised next to
        /// the new one. For an unhandled type only the tag changes.
        /// </summary>
        public void SetAction(TutorialActionType actionType_, ProtobufMessage message) {

            actionType = actionType_;
            switch (actionType) {
                case TutorialActionType.Swap:
                    swap = (TutorialActionSwapMessage)message;
                    break;
                case TutorialActionType.SelectBoost:
                    selectBoost = (TutorialActionSelectBoostMessage)message;
                    break;
                case TutorialActionType.UseBoostOnSlot:
                    useBoostOnSlot = (TutorialActionUseBoostOnSlotMessage)message;
                    break;
            }
        }
	}
}
