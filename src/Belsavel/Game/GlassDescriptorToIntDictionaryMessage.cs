/*
 * Protobuf dictionary from glass descriptors to ints. Because descriptors compare by width and
 * height, a newly built descriptor finds an existing entry.
 */
using System;
using System.Collections.Generic;

using Belsavel.Core.Protobuf;

namespace Belsavel.Game
{
	[Serializable]
	[ProtoContractTemplate]
	public class GlassDescriptorToIntDictionaryMessage : ProtobufDictionary<GlassDescriptorMessage, int>
	{
		public GlassDescriptorToIntDictionaryMessage()
		{
		}
		
		public GlassDescriptorToIntDictionaryMessage(GlassDescriptorToIntDictionaryMessage other)
		{
			// Copies the entries into a new dictionary, while the descriptor keys stay shared.
			data = new Dictionary<GlassDescriptorMessage, int>(other.data);
		}
	}
}
