/*
 * A board tile's game model: one primary property plus secondary properties keyed by type, whose
 * answers are combined into the tile's rules. Permission checks (fall, swap, reshuffle, remove,
 * match) need every property to agree, while the "affected by" checks succeed as soon as any
 * property says yes. Match handling runs each property over the match list, counts damage per
 * property type against the level's cap, keeps the match with the smallest removal delay, and then
 * strips the secondary properties that now report removable. Setting the state picks a movement
 * speed and switches the attached TileBehaviour on or off; that behaviour reads speed and
 * destination each frame to animate the tile.
 */
using System;
using System.Collections.Generic;
using Belsavel;
using Belsavel.Core;
using Belsavel.Game;
using UnityEngine;
using SimpleJSON;

namespace Belsavel.Game
{
	[Serializable]
	public class Tile : Belsavel.Puzzle.ITile
	{
		public static float TILE_FALL_COHESION = 0.4f;
		/// <summary>
		/// Fraction of the landing speed turned into upward bounce velocity by
		/// TileBehaviour.Bounce: landing at speed -10 gives an upward velocity of 2.5.
		/// </summary>
		public static float BOUNCE = 0.25f;
		/// <summary>
		/// Acceleration added to speed each second while falling; negative, so falling speed grows
		/// more negative.
		/// </summary>
		public static float GRAVITY = -25f;
		
		/// <summary>
		/// Special properties for the tile.
		/// </summary>
		public Dictionary<TileSecondaryPropertyType, ITileSecondaryProperty> secondaryProperties = new Dictionary<TileSecondaryPropertyType, ITileSecondaryProperty>();
		
		/// <summary>
		/// The destination.
		/// </summary>
		public Vector3 destination;
		
		/// <summary>
		/// Color of tile
		/// </summary>
		public Color TileColor 
		{
			get
			{
				// Only Colored, Pinata, Breakable and Special primaries carry a color; any other
				// type reports None. Each cast is safe because the switch has already matched the
				// type.
				switch(PrimaryProperty.PropertyType())
				{
				case TilePrimaryPropertyType.Colored:
					TilePrimaryPropertyColored colored = PrimaryPropertyForType<TilePrimaryPropertyColored>();
					return colored.message.color;
				case TilePrimaryPropertyType.Pinata:
					TilePrimaryPropertyPinata pinata = PrimaryPropertyForType<TilePrimaryPropertyPinata>();
					return pinata.message.color;
				case TilePrimaryPropertyType.Breakable:
					TilePrimaryPropertyBreakable breakable = PrimaryPropertyForType<TilePrimaryPropertyBreakable>();
					return breakable.message.color;
				case TilePrimaryPropertyType.Special:
					TilePrimaryPropertySpecial special = PrimaryPropertyForType<TilePrimaryPropertySpecial>();
					return special.TileColor();
				default:
						return Color.None;
				}
			}
		}
		
		/// <summary>
		/// The primary property for the tile.
		/// </summary>
		ITilePrimaryProperty _primaryProperty;
		public ITilePrimaryProperty PrimaryProperty
		{
			get { return _primaryProperty; }
			set
			{
				// Assigning the same property again returns early, so its game object is not set
				// up a second time.
				if (_primaryProperty == value)
				{
					return;
				}

				ITilePrimaryProperty oldProperty = _primaryProperty;
				_primaryProperty = value;

				// Without a behaviour there is no scene object yet; SetupTileObject sets up the
				// visuals later, using whatever property is current then.
				if (tileBehaviour == null)
				{
					return;
				}

				// The new property's setup is also given the property it replaced.
				_primaryProperty.SetupGameObject(this, oldProperty);
			}
		}

		/// <summary>
		/// The touch particle used on touch tile
		/// </summary>
		GameObject _touchParticle;
		
		[SerializeField]
		Tile.State _state;
		/// <summary>
		/// State of tile
		/// </summary>
		public Tile.State TileState
		{
			get 
			{
				return _state;
			}
			set 
			{
				_state = value;
				
				if(tileBehaviour != null)
				{
					// Pulse scales the tile while in Hint, so any state change restores normal
					// scale; otherwise a tile could stay enlarged or shrunk after a hint ends.
					tileBehaviour.transform.localScale = Vector3.one;
				}
				
				// States without a case here (Idle, Hint, Falling, Bouncing) keep the current
				// speed. A falling tile's speed is built up by gravity in TileBehaviour and zeroed
				// by ResetSpeed.
				switch (_state)
				{
					case Tile.State.Swapping:
						speed = 6;
						break;
					case Tile.State.Shuffling:
						speed = 7;
						break;
					case Tile.State.ConveyorBelt:
						speed = 3;
						break;
					case Tile.State.Touched:
						speed = 2;
						break;
				}

				if (tileBehaviour != null)
				{
					// Enables the behaviour for any non-idle state, so its per-frame Update runs
					// only while the tile animates.
					tileBehaviour.ResetActivationBasedOnState();
				}
			}
		}
		/// <summary>
		/// Speed of tile
		/// </summary>
		public float speed;

		/// <summary>
		/// tile behaviour
		/// </summary>
		public TileBehaviour tileBehaviour;
		
		public string landingSound;
		public float landingTime;
		public string landingParticle;
		
		/// <summary>
		/// Successful damage hits per property type, compared with the level's maxDamagePerProperty
		/// in UpdatePropertyWithMatch; cleared by ResetDamageCount.
		/// </summary>
		private Dictionary<TilePrimaryPropertyType, int> _primaryPropertyDamage = new Dictionary<TilePrimaryPropertyType, int>();
		private Dictionary<TileSecondaryPropertyType, int> _secondaryPropertyDamage = new Dictionary<TileSecondaryPropertyType, int>();
		
		/// <summary>
		/// Temporary storage
		/// </summary>
		static List<TileSecondaryPropertyType> _tempListTypesToRemove = new List<TileSecondaryPropertyType>();

		#region ITile implementation

		public int SlotX { get; set; }

		public int SlotY { get; set; }

		#endregion
		
		/// <summary>
		/// Removal particle
		/// </summary>
		public List<ParticleDescriptor> RemovalParticles
		{
			get
			{ 
				return PrimaryProperty.RemovalParticles; 
			}
		}

		#region Methods

		/// <summary>
		/// Builds the scene object for this tile under the given slot and wires it to this tile
		/// before property visuals are set up.
		/// </summary>
		public void SetupTileObject(Vector3 position, TileSlot slot, bool createTileSpecificGameObject)
		{
			GameObject tileParent = new GameObject("Tile");
			tileParent.AddComponent<TileBehaviour>();
			
			// Remove other tile behaviours
			TileBehaviour[] behaviours = slot.gameObject.GetComponentsInChildren<TileBehaviour>();
			foreach (TileBehaviour otherBehaviour in  behaviours)
			{
				GameObject.Destroy(otherBehaviour.gameObject);
			}
			
			if (tileParent != null)
			{
				// Passing false keeps the new object's local transform instead of preserving its
				// world position.
				tileParent.transform.SetParent(slot.gameObject.transform, false);
			}
			
			tileBehaviour = tileParent.GetComponent<TileBehaviour>();
			// World position is set after parenting, so the object lands at the given point
			// whatever the slot's transform is.
			tileBehaviour.transform.position = position;
			tileBehaviour.tile = this;

			// Create default game objects for all the properties
			PrimaryProperty.SetupGameObject(this);
			if (secondaryProperties.Count > 0)
			{
				foreach (ITileSecondaryProperty secondaryProperty in secondaryProperties.Values)
				{
					secondaryProperty.SetupGameObject(this);
				}
			}
		}
		
		public void ResetDamageCount()
		{
			_primaryPropertyDamage.Clear();
			_secondaryPropertyDamage.Clear();
		}
		
		/// <summary>
		/// A tile falls only if the primary property and every secondary property allow it.
		/// </summary>
		public bool CanFall()
		{
			if (!PrimaryProperty.CanFall())
			{
				return false;
			}
			
			if (secondaryProperties.Count > 0)
			{
				foreach (ITileSecondaryProperty secondaryProperty in secondaryProperties.Values)
				{
					if (!secondaryProperty.CanFall())
					{
						return false;
					}
				}
			}
			
			return true;
		}
		
		/// <summary>
		/// Whether tile is idle or not
		/// </summary>
		/// <returns>
		/// <c>true</c> if this instance is idle; otherwise, <c>false</c>.
		/// </returns>
		public bool IsIdle()
		{
			return (TileState == Tile.State.Idle);
		}

		/// <summary>
		/// Whether tile is falling or not
		/// </summary>
		/// <returns>
		/// <c>true</c> if this instance is falling; otherwise, <c>false</c>.
		/// </returns>
		public bool IsFalling()
		{
			return (TileState == Tile.State.Falling);
		}

			public void MakeFall()
		{
			TileState = Tile.State.Falling;
		}
		
		public void AssignSlot(TileSlot slot)
		{
			slot.TileObject = this;
			// The destination becomes the slot's world position, which TileBehaviour moves the
			// tile toward.
			destination = slot.WorldPosition();

			SlotX = slot.X;
			SlotY = slot.Y;
		}
		
		/// <summary>
		/// Whether the falling tile reaches its destination during the next frame.
		/// </summary>
		public bool ReachedDestinationAtNextFrame()
		{
			// A bouncing tile is already at its slot, so it counts as arrived.
			if (TileState == Tile.State.Bouncing)
			{
				return true;
			}

			// Predicts the next frame using this frame's deltaTime. Example: speed -5, deltaTime
			// 0.02, gravity -25 gives new speed -5.5 and a step of -0.11; from y 1.10 with
			// destination y 1.0 the result is 0.99, so this returns true.
			var currentTime = Time.deltaTime;
			var newSpeed = speed + Tile.GRAVITY * currentTime;
			
			return tileBehaviour.transform.position.y + newSpeed * currentTime <= destination.y;
		}

		public void ResetSpeed()
		{
			speed = 0;
		}

		/// <summary>
		/// Determines whether this tile can be matched with the specified tile.
		/// </summary>
		/// <returns><c>true</c> if tile can match tile 2; otherwise, <c>false</c>.</returns>
		public bool CanMatchWith(Tile tile)
		{
			// A null partner never matches.
			if (tile == null)
			{
				return false;
			}

			// Matching needs every property on this tile to accept the other tile.
			if (!PrimaryProperty.CanMatchWith(tile))
			{
				return false;
			}

			if (secondaryProperties.Count > 0)
			{
				foreach (ITileSecondaryProperty secondaryProperty in secondaryProperties.Values)
				{
					if (!secondaryProperty.CanMatchWith(tile))
					{
						return false;
					}
				}
			}
			
			return true;
		}
		
		public bool CanBeSwapped()
		{
			if (!PrimaryProperty.CanBeSwapped())
			{
				return false;
			}
			
			if (secondaryProperties.Count > 0)
			{
				foreach (ITileSecondaryProperty secondaryProperty in secondaryProperties.Values)
				{
					if (!secondaryProperty.CanBeSwapped())
					{
						return false;
					}
				}
			}
			
			return true;
		}
		
		/// <summary>
		/// True as soon as any property reacts to the special tile type.
		/// </summary>
		public bool AffectedBySpecialTileType(SpecialTileType specialTileType)
		{
			if (PrimaryProperty.AffectedBySpecialTileType(specialTileType))
			{
				return true;
			}
			
			if (secondaryProperties.Count > 0)
			{
				foreach (ITileSecondaryProperty secondaryProperty in secondaryProperties.Values)
				{
					if (secondaryProperty.AffectedBySpecialTileType(specialTileType))
					{
						return true;
					}
				}
			}
			
			return false;
		}
		
		public bool AffectedBySpecialSwapType(SpecialSwapType specialSwapType)
		{
			if (PrimaryProperty.AffectedBySpecialSwapType(specialSwapType))
			{
				return true;
			}
			
			if (secondaryProperties.Count > 0)
			{
				foreach (ITileSecondaryProperty secondaryProperty in secondaryProperties.Values)
				{
					if (secondaryProperty.AffectedBySpecialSwapType(specialSwapType))
					{
						return true;
					}
				}
			}
			
			return false;
		}
		
		public bool Reshufflable()
		{
			if (!PrimaryProperty.Reshufflable())
			{
				return false;
			}
			
			if (secondaryProperties.Count > 0)
			{
				foreach (ITileSecondaryProperty secondaryProperty in secondaryProperties.Values)
				{
					if (!secondaryProperty.Reshufflable())
					{
						return false;
					}
				}
			}
			
			return true;
		}
		
		public bool AffectedByAdjacentMatch()
		{
			if (PrimaryProperty.AffectedByAdjacentMatch())
			{
				return true;
			}
			
			if (secondaryProperties.Count > 0)
			{
				foreach (ITileSecondaryProperty secondaryProperty in secondaryProperties.Values)
				{
					if (secondaryProperty.AffectedByAdjacentMatch())
					{
						return true;
					}
				}
			}
			
			return false;
		}
		
		public bool CanBeRemoved()
		{
			if (!PrimaryProperty.CanBeRemoved())
			{
				return false;
			}
			
			if (secondaryProperties.Count > 0)
			{
				foreach (ITileSecondaryProperty secondaryProperty in secondaryProperties.Values)
				{
					if (!secondaryProperty.CanBeRemoved())
					{
						return false;
					}
				}
			}
			
			return true;
		}

		/// <summary>
		/// Determines if the tile has a drop ingredient property type.
		/// </summary>
		public bool HasDropIngredientPropertyType()
		{
			return PrimaryProperty.PropertyType() == TilePrimaryPropertyType.DropIngredient;
		}

		/// <summary>
		/// Gets the type of drop ingredient.
		/// </summary>
		public DropIngredientType DropIngredientType()
		{
			// The cast fails unless the primary property is a drop ingredient; check
			// HasDropIngredientPropertyType first.
			var ingredientTileProperty = PrimaryPropertyForType<TilePrimaryPropertyDropIngredient>();
			return ingredientTileProperty.message.type;
		}
		
		public T PrimaryPropertyForType<T>()
			where T: ITilePrimaryProperty
		{
			// Explicit cast with no type check: a mismatched T throws an InvalidCastException.
			return (T)PrimaryProperty;
		}
		
		/// <summary>
		/// Gets the recipe amount message for the primary property
		/// </summary>
		/// <value>
		/// <c>null</c> if primary property has not recipe amount message.
		/// </value>
		public RecipeAmountMessage RecipeAmountMessage()
		{
			return PrimaryProperty.RecipeAmountMessage;
		}

		/// <summary>
		/// Updates the with found matches and returns the smallest delay before removal
		/// </summary>
		public MatchedTiles UpdateWithMatches(AppBoardController boardController, List<MatchedTiles> matches)
		{
			MatchedTiles bestMatch = null;
			
			// A cap of zero or below turns the per-property damage limit off; see
			// UpdatePropertyWithMatch.
			int maxDamage = boardController.levelState.maxDamagePerProperty;
			
			bestMatch = UpdatePropertyWithMatch<TilePrimaryPropertyType>(PrimaryProperty, matches, maxDamage, _primaryPropertyDamage, PrimaryProperty.PropertyType());
			if (secondaryProperties.Count > 0)
			{
				foreach (ITileSecondaryProperty property in secondaryProperties.Values)
				{
					MatchedTiles other = UpdatePropertyWithMatch<TileSecondaryPropertyType>(property, matches, maxDamage, _secondaryPropertyDamage, property.PropertyType());
					// Keeps the match with the smallest removal delay across all properties. For
					// example, a primary result with delay 0.3 and a secondary result with delay
					// 0.1 gives the 0.1 match.
					if (other != null && (bestMatch == null || bestMatch.RemovalDelay > other.RemovalDelay))
					{
						bestMatch = other;
					}
				}
			}

			// The Spreadable flag needs a match that left the tile removable, while the
			// SpreadablePlus flag below is set whenever this method runs.
			if (bestMatch != null && PrimaryProperty.PropertyType() == TilePrimaryPropertyType.Spreadable)
			{
				boardController.levelState.removedSpreadableThisTurn = true;
			}

			if (PrimaryProperty.PropertyType() == TilePrimaryPropertyType.SpreadablePlus)
			{
				boardController.levelState.removedSpreadablePlusThisTurn = true;
			}
			
			// Secondary properties are removed only after every property has seen all matches, so
			// the CanBeRemoved checks made during the loop still see them.
			RemoveProperties(boardController);
			
			return bestMatch;
		}
		
		/// <summary>
		/// Applies each match to one property and returns the match with the smallest delay after
		/// which the whole tile is removable, or null.
		/// </summary>
		private MatchedTiles UpdatePropertyWithMatch<T>(ITileProperty property, List<MatchedTiles> matches, int maxDamage, Dictionary<T, int> damageCount, T key)
		{
			MatchedTiles bestMatch = null;
			foreach (MatchedTiles match in matches)
			{
				// Skips matches set off by a special tile that this property ignores; ordinary
				// matches have no activating special or its type is None.
				if(match.activatingSpecial != null && match.activatingSpecial.specialTileType != SpecialTileType.None && !property.AffectedBySpecialTileType(match.activatingSpecial.specialTileType))
					continue;
				
				int count = damageCount.GetValueOrDefault(key);
				// With maxDamage 1, the first match that damages the property raises the count to
				// 1, and every later match in the list is skipped.
				if (count == maxDamage && maxDamage > 0)
				{
					continue;
				}
				
				if (property.UpdateWithMatch(this, match, match.RemovalDelay))
				{
					count++;
					damageCount.Update(key, count);
				}
				
				// This checks the whole tile, not only this property, so a match is a candidate
				// only once every property allows removal.
				if (CanBeRemoved())
				{
					if (bestMatch == null || bestMatch.RemovalDelay > match.RemovalDelay)
					{
						bestMatch = match;
					}
				}
			}
			
			return bestMatch;
		}

		/// <summary>
		/// Updates the properties with adjacent match.
		/// </summary>
		public void UpdatePropertiesWithAdjacentMatch(AppBoardController boardController, float delay)
		{
			// Set for a SpreadablePlus primary before any property is checked.
			if (PrimaryProperty.PropertyType() == TilePrimaryPropertyType.SpreadablePlus)
			{
				boardController.levelState.removedSpreadablePlusThisTurn = true;
			}
			if (PrimaryProperty.AffectedByAdjacentMatch())
			{
				PrimaryProperty.UpdateWithAdjacentMatch(this, delay);
			}
			
			if (secondaryProperties.Count > 0)
			{
				foreach (ITileSecondaryProperty property in secondaryProperties.Values)
				{
					if (!property.AffectedByAdjacentMatch())
					{
						continue;
					}

					// Handle matched tile
					property.UpdateWithAdjacentMatch(this, delay);
				}
			}
		}
		
		/// <summary>
		/// Keys are collected first because removing entries while enumerating a Dictionary throws.
		/// </summary>
		public void RemoveProperties(AppBoardController boardController)
		{
			// Find secondary properties that can be removed
			foreach (var pair in secondaryProperties)
			{
				if (pair.Value.CanBeRemoved())
				{
					_tempListTypesToRemove.Add(pair.Key);
				}
			}
			
			// Remove secondary properties that can be removed
			foreach (TileSecondaryPropertyType type in _tempListTypesToRemove)
			{
				var property = secondaryProperties[type];
				// Also passes whether the board treats this property's recipe amount message as a
				// recipe type.
				property.DestroyGameObject(true, boardController.IsRecipeType(property.RecipeAmountMessage));
				secondaryProperties.Remove(type);
			}
			
			_tempListTypesToRemove.Clear();
		}

		public void PlaySelectionParticle()
		{
		}

		public void PlaySelectionEndParticle()
		{
		}

		public void StopSelectionParticle()
		{
		}
		#endregion

		#region Structs and Enums
		/// <summary>
		/// None is returned by TileColor for primaries that carry no color.
		/// </summary>
		public enum Color
		{
			None=0,
			Color1 = 1,
			Color2 = 2,
			Color3 = 3,
			Color4 = 4,
			Color5 = 5,
			Color6 = 6
		}
		
		public enum State
		{
			Idle=0,
			Hint=1,
			Falling=2,
			Swapping=3,
			Shuffling=4,
			ConveyorBelt=5,
			Bouncing=6,
			Touched=7
		}

		#endregion
	}
}
