/*
 * Maps tracking category names to numeric priorities, which are cast to PriorityLevel on read. A
 * category with no entry reads as NOTSET, and the entry keyed "root" serves as the root priority.
 */
using System;
using ProtoBuf;
using Belsavel.Core.Protobuf;
using Belsavel.S8Log;

namespace Belsavel.Core.AppConstants
{
	[Serializable]
	[ProtoContract]
	public class TrackingPreferenceDetailsMessage : ProtobufMessage
	{
		[ProtoMember(1)] public int priority;
	}
		
	[Serializable]
	[ProtoContractTemplate]
	public class TrackingPreferenceMessage : ProtobufDictionary<string, TrackingPreferenceDetailsMessage>
	{
		private const string ROOT_CATEGORY_NAME = "root";
		
		public bool HasPriorityForCategory(string category)
		{
			return data.ContainsKey(category);
		}

		public PriorityLevel GetPriorityForCategory(string category)
		{
			if (HasPriorityForCategory(category))
			{
				// The stored int is cast without any range check.
				return (PriorityLevel) data[category].priority;
			}
			
			return PriorityLevel.NOTSET;
		}

		public bool HasRootPriority()
		{
			return HasPriorityForCategory(ROOT_CATEGORY_NAME);
		}

		public PriorityLevel RootPriority {
			get
			{
				return GetPriorityForCategory(ROOT_CATEGORY_NAME);
			}
		}
	}
}
