/*
 * Describes one level for protobuf transport, pairing the shared level data with app-level
 * settings: tutorial references, pre-game and in-game item ids, an end-game upsell item, a
 * revision and the app level's raw bytes. After protobuf deserialization, appLevel is rebuilt from
 * those raw bytes. The goal's level type then decides which win-condition object MakeWinCondition
 * builds.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

using Belsavel.Core;
using Belsavel.Core.Protobuf;
using Belsavel.Levels;
using Belsavel.Puzzle;

namespace Belsavel.Game
{
	[Serializable]
	[ProtoContract]
	public class AppLevelDataMessage : ProtobufMessage, ILevelDataMessage
	{
		[ProtoMember(1)] public LevelDataMessage levelData;

		// App Level
		[ProtoMember(2)] public AppLevelMessage appLevel;
		[ProtoMember(3)] public string inGameTutorialPrefabName;
		[ProtoMember(4)] public List<string> inGameTutorialStepNames;
		[ProtoMember(5)] public List<int> preGameItemIds;
		[ProtoMember(6)] public List<int> inGameItemIds;
		[ProtoMember(7)] public int endGameUpsellItemId;
		[ProtoMember(8)] public TutorialMessage inGameTutorial;
		[ProtoMember(9)] public int appLevelRevision;
		/// <summary>
		/// Encoded app level that AfterProtobufDeserialize decodes into appLevel.
		/// </summary>
		[ProtoMember(10)] public byte[] appLevelRawMessage;

		public AppLevelDataMessage()
		{
			levelData = new LevelDataMessage();
			appLevel = new AppLevelMessage();
			inGameTutorialStepNames = new List<string>();
			preGameItemIds = new List<int>();
			inGameItemIds = new List<int>();
		}
		
		/// <summary>
		/// levelData, appLevel and the three lists get new instances. inGameTutorial and
		/// appLevelRawMessage stay shared with the source. Any source list that is null makes the
		/// List constructor throw.
		/// </summary>
		public AppLevelDataMessage(AppLevelDataMessage other)
		{
			levelData = new LevelDataMessage(other.levelData);
			appLevel = new AppLevelMessage(other.appLevel);
			inGameTutorialPrefabName = other.inGameTutorialPrefabName;
			inGameTutorialStepNames = new List<string>(other.inGameTutorialStepNames);
			preGameItemIds = new List<int>(other.preGameItemIds);
			inGameItemIds = new List<int>(other.inGameItemIds);
			endGameUpsellItemId = other.endGameUpsellItemId;
			inGameTutorial = other.inGameTutorial;
			appLevelRevision = other.appLevelRevision;
			appLevelRawMessage = other.appLevelRawMessage;
		}

		/// <summary>
		/// protobuf-net calls this after filling the fields. A fresh appLevel is decoded from
		/// appLevelRawMessage, replacing whatever member 2 produced.
		/// </summary>
		[ProtoAfterDeserialization]
		public void AfterProtobufDeserialize()
		{
			appLevel = new AppLevelMessage();
			appLevel.Deserialize(appLevelRawMessage);
		}

		public LevelDataMessage LevelData {
			get {
				return levelData;
			}
		}

		/// <summary>
		/// Only the glass condition also receives the board. Any level type not listed yields null,
		/// so callers must handle having no win condition.
		/// </summary>
		public IAppWinCondition MakeWinCondition(IPuzzleBoard board)
		{
			switch(appLevel.goal.levelType)
			{
			case LevelType.Recipe:
				return new WinConditionRecipe(this);
			case LevelType.Boss:
				return new WinConditionBoss(this);
			case LevelType.Glass:
				return new WinConditionGlass(this, board);
			case LevelType.Drop:
				return new WinConditionDrop(this);
			default:
				return null;
			}
		}
	}
}
