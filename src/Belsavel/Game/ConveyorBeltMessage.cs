/*
 * Describes a conveyor belt as a belt type plus an ordered list of sections. Copying clones every
 * section. Equality compares the type and then the sections pairwise by index, and hashing folds
 * them in the same order, so the same sections in another order count as a different belt.
 */
using System;
using System.Collections.Generic;
using Belsavel.Core;
using Belsavel.Core.Protobuf;
using ProtoBuf;

namespace Belsavel.Game
{
	[ProtoContract]
	[Serializable]
	public class ConveyorBeltMessage : ProtobufMessage
	{
		[ProtoMember(1)] public ConveyorBeltType conveyorBeltType;
		[ProtoMember(2)] public List<ConveyorBeltSectionMessage> sections;

		public ConveyorBeltMessage()
		{
			sections = new List<ConveyorBeltSectionMessage>();
		}

		public ConveyorBeltMessage(ConveyorBeltMessage other)
		{
			conveyorBeltType = other.conveyorBeltType;
			sections = new List<ConveyorBeltSectionMessage>();
			// Each section is cloned through its own copy constructor, so editing the copy leaves
			// the source's sections untouched.
			foreach (ConveyorBeltSectionMessage section in other.sections) {
				sections.Add(new ConveyorBeltSectionMessage(section));
			}
		}

		public override bool Equals(object obj) {
			if( obj == null ) return false;
			
			ConveyorBeltMessage other = obj as ConveyorBeltMessage;
			if( other == null ) return false;
			
			if( conveyorBeltType != other.conveyorBeltType ) return false;
			// Comparing counts first keeps the indexed loop from running past the shorter list.
			if( sections.Count != other.sections.Count ) return false;

			for (int i = 0; i < sections.Count; i++) {
				if (!sections[i].Equals(other.sections[i])) {
					return false;
				}
			}

			return true;
		}
		
		public override int GetHashCode() {
			int hash = 0;
			hash = (hash * 397) ^ Convert.ToInt32(conveyorBeltType);
			// With no sections, the hash is just the belt type's integer value.
			foreach (ConveyorBeltSectionMessage section in sections) {
				hash = (hash * 397) ^ section.GetHashCode();
			}
			return hash;
		}
	}
}
