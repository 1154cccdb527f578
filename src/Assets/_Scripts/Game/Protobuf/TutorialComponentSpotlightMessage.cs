/*
 * Tutorial spotlight: a position block plus an integer width and height for portrait and for
 * landscape.
 */
using System;

using ProtoBuf;

using Belsavel.Core.Protobuf;

namespace Belsavel.Game
{
	[SerializableAttribute]
	[ProtoContractAttribute()]
	public class  TutorialComponentSpotlightMessage : ProtobufMessage
	{
        /// <summary>
        /// The null initialiser runs first and is then replaced by the constructor, so a new
        /// instance gets an empty position block.
        /// </summary>
        [ProtoMemberAttribute(1)]
        public TutorialComponentMessage component = null;

        [ProtoMemberAttribute(2)]
        public int portraitWidth;
        
        [ProtoMemberAttribute(3)]
        public int portraitHeight;
        
        [ProtoMemberAttribute(4)]
        public int landscapeWidth;
        
        [ProtoMemberAttribute(5)]
        public int landscapeHeight;

        public TutorialComponentSpotlightMessage() {
            component = new TutorialComponentMessage ();
        }

    }
}
