using System.Collections.Generic;
using UnityEngine;
using Belsavel.Levels;
using Belsavel.Core.Protobuf;
using Belsavel.Core;
using ProtoBuf;

namespace Belsavel.Game
{
	// We use the type of a tile instead of actual tile objects so that multiple levels
	// can use the same TOSS definitions
	[System.Serializable]
	[ProtoContract]
	public class GoalBossMessage : ProtobufMessage
	{
		[ProtoMember(1)]
		public List<RecipeAmountMessage> amounts;

		// The amound of damage boss needs to die.
		[ProtoMember(2)]
		public int hitpoints;

		// Which obstacle types the Boss can make and how many tiles
		// it should have at the start of the round

		[ProtoMember(3)]
		public int startingObstacleCount;

		// Max number that can ever be on the screen

		[ProtoMember(4)]
		public int maximumObstacleCount;

		// Percentage of hitpoints taken for a crate toll that should
		// cause a new crate to be created

		[ProtoMember(5)]
		public int obstacleChangePercentage;

		// Number of moves that must pass between adding obstacles

		[ProtoMember(6)]
		public int movesBetweenAddingObstacles;

		// keep separate lists for TilePrimaryProperty and TileSlotProperty so that
		// always returning the same rand will not give us differing property sets

		[ProtoMember(7)]
		public List<TilePrimaryPropertyType> tilePropertyTypes;

		[ProtoMember(8)]
		public List<TileSlotPropertyType> tileSlotPropertyTypes;

		// we need to build dictionaries of count/property when setting up crates to throw at the
		// player, so allow only a single set of props for a given count of crates... it's less
		// flexible but more deterministic to do it this way

		[ProtoMember(9)]
		[S8ServerDefaultValue(0)]
		public bool allowObstacleCombinations;

		// sized primary properties
		[ProtoMember(10)]
		public IntToIntDictionaryMessage tilePropertyLayerCounts;

		[ProtoMember(11)]
		public IntToIntDictionaryMessage tileSlotPropertyLayerCounts;

		// These are tile primary properties that are not part of the normal level set
		// Things like bombs, lightning, etc.
		[ProtoMember(12)]
		public List<TilePrimaryPropertyMessage> extraThrowableTiles;

		public GoalBossMessage()
		{
			amounts = new List<RecipeAmountMessage>();
			tilePropertyTypes = new List<TilePrimaryPropertyType>();
			tileSlotPropertyTypes = new List<TileSlotPropertyType>();

			tilePropertyLayerCounts = new IntToIntDictionaryMessage();
			tileSlotPropertyLayerCounts = new IntToIntDictionaryMessage();
			extraThrowableTiles = new List<TilePrimaryPropertyMessage>();
		}

		/// <summary>
		/// New lists are built, but the RecipeAmountMessage and TilePrimaryPropertyMessage entries
		/// inside them are the same objects as in other.
		/// </summary>
		public GoalBossMessage(GoalBossMessage other) : base()
		{
			amounts = new List<RecipeAmountMessage>(other.amounts);
			tilePropertyTypes = new List<TilePrimaryPropertyType>(other.tilePropertyTypes);
			tileSlotPropertyTypes = new List<TileSlotPropertyType>(other.tileSlotPropertyTypes);
			hitpoints = other.hitpoints;
			startingObstacleCount = other.startingObstacleCount;
			maximumObstacleCount = other.maximumObstacleCount;
			obstacleChangePercentage = other.obstacleChangePercentage;
			movesBetweenAddingObstacles = other.movesBetweenAddingObstacles;
			allowObstacleCombinations = other.allowObstacleCombinations;

			tilePropertyLayerCounts = new IntToIntDictionaryMessage(other.tilePropertyLayerCounts);
			tileSlotPropertyLayerCounts = new IntToIntDictionaryMessage(other.tileSlotPropertyLayerCounts);
			extraThrowableTiles = new List<TilePrimaryPropertyMessage>(other.extraThrowableTiles);
		}

		/// <summary>
		/// False when nothing remains throwable after filtering by droppableLimits, when both
		/// obstacle counts are zero, or when the starting count exceeds the maximum.
		/// </summary>
		public bool DoesBossThrowObstacles(Dictionary<TilePrimaryPropertyType, int> droppableLimits)
		{
			List<TilePrimaryPropertyType> validTileProperties = FilteredTileProperties(tilePropertyTypes, droppableLimits);

			if (validTileProperties.Count + tileSlotPropertyTypes.Count + extraThrowableTiles.Count == 0)
				return false;

			if (startingObstacleCount == 0 && maximumObstacleCount == 0)
				return false;
			
			if (startingObstacleCount > maximumObstacleCount)
				return false;
			
			return true;
		}

		public int PotentialChildren(TilePrimaryPropertyType type)
		{
      switch (type)
      {
      case TilePrimaryPropertyType.Splitter:
        {
          // The layer count is looked up by the enum's int value and clamped to 1..3, so for
          // example 0 becomes 1 and 5 becomes 3.
          int size = Mathf.Clamp(tilePropertyLayerCounts.data.GetValueOrDefault((int)type), 1, 3);
          return TilePrimaryPropertySplitter.PotentialChildrenForSize(size);
        }
      default:
        return 1;
      }
		}

		// remove any tile properties that are unavailable due to screen-property limits
		List<TilePrimaryPropertyType> FilteredTileProperties(List<TilePrimaryPropertyType> properties, System.Collections.Generic.Dictionary<TilePrimaryPropertyType, int> limits)
		{
			// A type with no entry in limits is always kept. A limited type is dropped when one
			// throw needs more children than its limit allows.
			List<TilePrimaryPropertyType> valid_properties = properties.FindAll(delegate(TilePrimaryPropertyType type) {
				if(!limits.ContainsKey(type))
					return true;

				// make sure we have enough to spawn a sized property
				if(PotentialChildren(type) > limits[type])
					return false;

				return true;
			});


      return valid_properties;
		}

	  /// <summary>
	  /// Mutates droppableLimits. On success the type's remaining limit drops by its child count,
	  /// so calls within one batch share a budget. For example, a limit of 3 with 2 children allows
	  /// one add, leaves 1, and refuses the next. Types absent from the dictionary are unlimited.
	  /// </summary>
	  private bool CheckWithPropertyLimitIfWeCanAdd(TilePrimaryPropertyType tilePropertyType, Dictionary<TilePrimaryPropertyType, int> droppableLimits)
	  {
      if (droppableLimits.ContainsKey(tilePropertyType))
      {
        int diff = PotentialChildren(tilePropertyType);
        if (diff > droppableLimits[tilePropertyType])
        {
          return false;
        }

        droppableLimits[tilePropertyType] -= diff;
      }
      return true;
	  }

		// returns way to many crate descriptors! we'll cull these after setting up the counting
		// dictionaries
		public List<IBossTossDescriptor> BossObstacleTypesToAdd(int count, System.Random rand, System.Collections.Generic.Dictionary<TilePrimaryPropertyType, int> droppableLimits)
		{
			List<IBossTossDescriptor> descriptors;
			descriptors = new List<IBossTossDescriptor>();
			// The per-batch budget is spent on a copy so the caller's limits are left untouched.
			// Filtering still reads the original values.
			Dictionary<TilePrimaryPropertyType, int> checkableLimits = new Dictionary<TilePrimaryPropertyType, int>(droppableLimits);
			List<TilePrimaryPropertyType> validTileProperties = FilteredTileProperties(tilePropertyTypes, droppableLimits);
			int roll = 0;
			// Rolls index one combined range laid out as valid primary types, then slot types,
			// then extra tiles. For example, 2, 1 and 3 entries map rolls 0-1 to primary types, 2
			// to the slot type and 3-5 to extra tiles.
			int possible_rolls = validTileProperties.Count + tileSlotPropertyTypes.Count + extraThrowableTiles.Count;
			// Returns null rather than an empty list when nothing can be thrown.
			if(possible_rolls == 0)
				return null;
			for(int i=0; i<count; i++)
			{
				// Without combinations only the first iteration rolls, so every descriptor in the
				// batch repeats that one choice.
				if(allowObstacleCombinations || i == 0)
				{
					roll = rand.Next(possible_rolls);
				}

				if(roll >= validTileProperties.Count + tileSlotPropertyTypes.Count)
				{
					// do extra tiles
					int extra_roll = roll - validTileProperties.Count - tileSlotPropertyTypes.Count;
					TilePrimaryPropertyMessage tileMessage = extraThrowableTiles[extra_roll];
          // A throw over the remaining limit is skipped, not rerolled, so the result may hold
          // fewer than count descriptors.
          if (CheckWithPropertyLimitIfWeCanAdd(tileMessage.type, checkableLimits))
          {
            descriptors.Add(new BossTossDescriptorTilePrimaryProperty(tileMessage, this));
          }
          else
          {
            // skip
            continue;
          }
				}
				else
				{
					// do TileProperty or TileSlot...
					object propType = GetPropertyType(roll, validTileProperties, tileSlotPropertyTypes);

					// The runtime type of the boxed enum shows which list the roll indexed.
					System.Type objectType = propType.GetType();
					if(objectType == typeof(TilePrimaryPropertyType))
					{
            TilePrimaryPropertyType tilePropertyType = (TilePrimaryPropertyType)((int)propType);

            if (CheckWithPropertyLimitIfWeCanAdd(tilePropertyType, checkableLimits))
            {
              descriptors.Add(new BossTossDescriptorTilePrimaryProperty(tilePropertyType, this));
            }
            else
            {
              // skip
              continue;
            }
					}
					else if(objectType == typeof(TileSlotPropertyType))
					{
						// Slot properties are never checked against any limit.
						descriptors.Add(new BossTossDescriptorTileSlotProperty((TileSlotPropertyType)( (int)propType ), this));
					}
				}
			}

			return descriptors;
		}
		
		// Gets the property type that corresponds with the roll (e.g. the index into the combined total of primary and tile slot properties)
		private object GetPropertyType(int roll, List<TilePrimaryPropertyType> tileProperties, List<TileSlotPropertyType> slotProperties)
		{
			// roll must be below the combined count of both lists. Extra-tile rolls are handled
			// before this is called.
			if(roll < tileProperties.Count)
				return tileProperties[roll];
			else
				return slotProperties[roll - tileProperties.Count];
		}
		
		/// <summary>
		/// Adds one obstacle per hpPerObstacle of damage after the first step, capped at
		/// maximumObstacleCount. For example, with hitpoints 100, 25% and currentHP 40: hpRemaining
		/// 75 and 50 each exceed 40, 25 does not, giving startingObstacleCount + 2.
		/// </summary>
		public int NumberOfObstaclesToAdd(int currentHP)
		{
			// With a zero percentage the count never grows, and this return is not capped by
			// maximumObstacleCount.
			if(obstacleChangePercentage == 0)
				return startingObstacleCount;
			
			int hpPerObstacle = (int)(hitpoints * (obstacleChangePercentage / 100f));

			int numberOfObstacles = startingObstacleCount;
			int hpRemaining = hitpoints - hpPerObstacle;
			// The hpPerObstacle check stops the loop when the share truncates to 0 (for example 10
			// hp at 5% is 0.5, which becomes 0). Otherwise hpRemaining would never fall.
			while(hpPerObstacle > 0 && hpRemaining > currentHP)
			{
				numberOfObstacles += 1;
				hpRemaining -= hpPerObstacle;
			}

			numberOfObstacles = System.Math.Min(numberOfObstacles, maximumObstacleCount);
			
			return numberOfObstacles;
		}
	}
}
