/*
 * The on-screen components of a tutorial step. types lists which components are present, and
 * arrow, dialog and spotlight hold their data. Components builds a type-to-message dictionary from
 * these on first access and caches it. Add updates the field, types and that cache together.
 */
using System;
using System.Collections.Generic;

using ProtoBuf;

using Belsavel.Core;
using Belsavel.Core.Protobuf;

namespace Belsavel.Game
{
	[SerializableAttribute]
	[ProtoContractAttribute()]
	public class  TutorialComponentsMessage : ProtobufMessage
	{
        [ProtoMemberAttribute(1)]
        public List<TutorialComponentType> types;

        [ProtoMemberAttribute(2)]
        public TutorialComponentArrowMessage arrow;

        [ProtoMemberAttribute(3)]
        public TutorialComponentDialogMessage dialog;

        [ProtoMemberAttribute(4)]
        public TutorialComponentSpotlightMessage spotlight;

        /// <summary>
        /// Not serialised. Components builds it once and never rebuilds it, so later edits made
        /// directly to types or to the component fields do not show up in it.
        /// </summary>
        private Dictionary<TutorialComponentType, ProtobufMessage> _components;

        public TutorialComponentsMessage() {
            types = new List<TutorialComponentType>();
        }

        public Dictionary<TutorialComponentType, ProtobufMessage> Components {
            get {
                if (_components == null) {
                    _components = new Dictionary<TutorialComponentType, ProtobufMessage>();
                    // Pairs each listed type with its field; a type with no case here is paired
                    // with a null message.
                    foreach (TutorialComponentType type in types) {
                        ProtobufMessage msg = null;
                        switch (type) {
                            case TutorialComponentType.Arrow:
                                msg = arrow;
                                break;
                            case TutorialComponentType.Dialog:
                                msg = dialog;
                                break;
                            case TutorialComponentType.Spotlight:
                                msg = spotlight;
                                break;
                        }
                        _components.Update(type, msg);
                    }
                }
                return _components;
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException when msg does not match type, and a type with no
        /// case stores a null message. The ContainsKey check against the cache keeps a type that is
        /// already present from being listed twice in types.
        /// </summary>
        public void Add(TutorialComponentType type, ProtobufMessage msg) {
            ProtobufMessage typeMsg = null;
            switch (type) {
                case TutorialComponentType.Arrow:
                    var arrowMsg = (TutorialComponentArrowMessage)msg;
                    arrow = arrowMsg;
                    typeMsg = arrowMsg;
                    break;
                case TutorialComponentType.Dialog:
                    var dialogMsg = (TutorialComponentDialogMessage)msg;
                    dialog = dialogMsg;
                    typeMsg = dialogMsg;
                    break;
                case TutorialComponentType.Spotlight:
                    var spotlightMsg = (TutorialComponentSpotlightMessage)msg;
                    spotlight = spotlightMsg;
                    typeMsg = spotlightMsg;
                    break;
            }
            if (!Components.ContainsKey(type)) {
                types.Add(type);
            }
            Components.Update(type, typeMsg);
        }
	}
}
