/*
 * Holds protobuf types for level data. One is a dictionary with Int32 keys and object values. The
 * other is a level record with its id, child and parent level ids, energy cost, region and page.
 * Each type returns itself through a property to satisfy its interface.
 */
using System;
using Belsavel.Core.Protobuf;
using Belsavel.Core;
using ProtoBuf;
using Belsavel.Core.GameContext;
using System.Collections.Generic;

namespace Belsavel.Levels
{
	[ProtoContractTemplate(true)]
	public class LevelDataDictionaryMessage : ProtobufDictionary<Int32, Object>, ILevelDataDictionaryMessage
	{
		public LevelDataDictionaryMessage()
		{
		}

		/// <summary>
		/// Returns this same instance, so the interface caller gets the concrete dictionary without
		/// a cast.
		/// </summary>
		public LevelDataDictionaryMessage LevelDataDictionary
		{
			get
			{
				return this;
			}
		}
	}

	[Serializable]
	[ProtoContract]
	public class LevelDataMessage : ProtobufMessage, ILevelDataMessage
	{
		[ProtoMember(1)]
		public int levelId = 0;

		[ProtoMember(2)]
		public List<int> childIds;

		[ProtoMember(3)]
		public List<int> parentIds;

		[ProtoMember(4)]
		public int energyCost = 0;

		[ProtoMember(5)]
		public int regionId = 0;

		[ProtoMember(6)]
		public int pageId = 0;

		public LevelDataMessage()
		{
		}

		/// <summary>
		/// Builds new lists for childIds and parentIds, so changing one copy's lists leaves the
		/// other unchanged. A null list on the source stays null on the copy.
		/// </summary>
		public LevelDataMessage(LevelDataMessage other)
		{
			this.levelId = other.levelId;
			this.childIds = other.childIds != null ? new List<int>(other.childIds) : null;
			this.parentIds = other.parentIds != null ? new List<int>(other.parentIds) : null;
			this.energyCost = other.energyCost;
			this.regionId = other.regionId;
			this.pageId = other.pageId;
		}

		public LevelDataMessage LevelData
		{
			get
			{
				return this;
			}
		}
	}
}
