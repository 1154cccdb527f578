/*
 * Holds one level's full serialized layout: editor metadata, the goal, move and score settings,
 * per-tile fill and fall odds, board slots, conveyor belts, chain locks and splitter settings. The
 * parameterless constructor gives empty containers, and the copy constructor builds a deep copy by
 * calling each part's own copy constructor. RecipeAmounts and RecipeMessages read the goal's
 * ingredient counts according to goal.levelType.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Belsavel.Core.Protobuf;
using ProtoBuf;
using Belsavel.Levels;

namespace Belsavel.Game
{
  [System.Serializable]
	[ProtoContract]
  public class AppLevelMessage : ProtobufMessage
  {
    /// <summary>
    /// ProtoMember numbers are the wire field tags, so renumbering one would make previously saved
    /// data load into the wrong fields.
    /// </summary>
    [ProtoMember(1)]
    public EditorLevelMessage editorLevelMessage;

    [ProtoMember(2)]
    public LevelGoalMessage goal;

    [ProtoMember(3)]
    public int resourceAmount;

    [ProtoMember(4)]
    public int minMatches;

    [ProtoMember(5)]
    public List<int> targetScores;

    [ProtoMember(6)]
    public TileAttributeDictionaryMessage tileAttributes;

    [ProtoMember(7)]
    public List<AppTileSlotMessage> slots;

    [ProtoMember(8)]
    public List<ConveyorBeltMessage> conveyorBelts;

		[ProtoMember(9)]
		public List<ChainLockMessage> chainLocks;

    // Level version number, used to determine whether a local cached version is obsolete.
    // Handled internally in ProtobufMessage post-deserialize as well as in ProtobufMessage Serialize, so don't attempt to read or write to this.
    [ProtoMember(10)]
    int revision;

		[ProtoMember(11)]
		public SplitterAttributeMessage splitterAttributes;

    /// <summary>
    /// Creates every container except goal, which stays null until it is assigned or deserialized,
    /// so RecipeAmounts and RecipeMessages need goal set first.
    /// </summary>
    public AppLevelMessage()
    {
      editorLevelMessage = new EditorLevelMessage();
      targetScores = new List<int>();
      tileAttributes = new TileAttributeDictionaryMessage();
      slots = new List<AppTileSlotMessage>();
      conveyorBelts = new List<ConveyorBeltMessage>();
			chainLocks = new List<ChainLockMessage>();
			splitterAttributes = new SplitterAttributeMessage();
    }

    /// <summary>
    /// Chains to this() so the containers exist, then fills them with fresh copies of each element;
    /// targetScores is the only member checked for null, so other's goal, remaining lists and
    /// tileAttributes must be non-null.
    /// </summary>
    public AppLevelMessage(AppLevelMessage other) : this()
    {
      editorLevelMessage = new EditorLevelMessage(other.editorLevelMessage);
      goal = new LevelGoalMessage(other.goal);
      resourceAmount = other.resourceAmount;
      minMatches = other.minMatches;

      if (other.targetScores != null)
        targetScores = new List<int>(other.targetScores);

      // The keys are new AppTileMessage copies, and lookups still find these entries because
      // AppTileMessage compares and hashes by value.
      foreach (KeyValuePair<AppTileMessage, TileAttributeMessage> pair in other.tileAttributes.data)
        tileAttributes.data.Add(new AppTileMessage(pair.Key), new TileAttributeMessage(pair.Value));

      foreach (AppTileSlotMessage slot in other.slots)
        slots.Add(new AppTileSlotMessage(slot));

      foreach (ConveyorBeltMessage belt in other.conveyorBelts)
        conveyorBelts.Add(new ConveyorBeltMessage(belt));

			foreach (ChainLockMessage chainLock in other.chainLocks)
				chainLocks.Add(new ChainLockMessage(chainLock));

			splitterAttributes = new SplitterAttributeMessage(other.splitterAttributes);
    }

		// Returns the Dictionary that contains all the RecipeAmountMessage objects for this level.
		public Dictionary<RecipeAmountMessage, int> RecipeAmounts()
		{
			// Returns the goal's own dictionary, not a copy, so edits by the caller change this
			// level; Boss and any other level type leave the result null.
			Dictionary<RecipeAmountMessage, int> dicionaryOfRecipeAmountMessage = null;

			switch(goal.levelType)
			{
				case LevelType.Recipe:
				{
					dicionaryOfRecipeAmountMessage = goal.recipe.tileAmounts.data;
					break;
				}
				case LevelType.Drop:
				{
					dicionaryOfRecipeAmountMessage = goal.drop.amounts.data;
					break;
				}
				case LevelType.Glass:
				{
					dicionaryOfRecipeAmountMessage = goal.glass.amounts.data;
					break;
				}
			}

			return dicionaryOfRecipeAmountMessage;
		}

		// Returns the ICollection of the keys (which are RecipeAmounts) to the dictionary that makes up these level goals.
		public ICollection<RecipeAmountMessage> RecipeMessages ()
		{
			// Unlike RecipeAmounts, this also covers Boss levels by returning the boss's amounts
			// list itself; any other level type gives null.
			switch (goal.levelType)
			{
			case LevelType.Recipe:
				return goal.recipe.tileAmounts.data.Keys;
			case LevelType.Drop:
				return goal.drop.amounts.data.Keys;
			case LevelType.Glass:
				return goal.glass.amounts.data.Keys;
			case LevelType.Boss:
				return goal.boss.amounts;
			default:
				return null;
			}
		}
  }
}
