/*
 * Describes glass as a width and height with value equality. This lets
 * GlassDescriptorToIntDictionaryMessage use it as a key.
 */
using System;
using Belsavel.Core;
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Game
{
	[ProtoContract]
	[Serializable]
	public class GlassDescriptorMessage : ProtobufMessage
	{
		[ProtoMember(1)] public int width;
		[ProtoMember(2)] public int height;

		public GlassDescriptorMessage()
		{
		}

		public override bool Equals(object obj) {
			if( obj == null ) return false;
			
			GlassDescriptorMessage other = obj as GlassDescriptorMessage;
			if( other == null ) return false;
			
			if( width != other.width ) return false;
			if (height != other.height) return false;

			return true;
		}
		
		/// <summary>
		/// Example: width 2 and height 3 give 2*397=794, and 794^3=793.
		/// </summary>
		public override int GetHashCode() {
			int hash = 0;
			hash = (hash * 397) ^ width;
			hash = (hash * 397) ^ height;
			return hash;
		}
	}
}
