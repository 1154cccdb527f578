using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using Belsavel.Core;
using Belsavel.Puzzle;

namespace Belsavel.Game
{
	/// <summary>
	/// Board cell that holds at most one Tile plus slot properties keyed by type. CompareTo orders
	/// slots by X, then by Y.
	/// </summary>
	public class TileSlot : MonoBehaviour, IComparable, ITileSlot
	{
		public int X
		{
			get;
			set;
		}
		
		public int Y
		{
			get;
			set;
		}
		
		public List<ITileSlot> Neighbors
		{
			get
			{
				return _neighbors;
			}
		}
		
		/// <summary>
		/// Only Normal slots show the board background. Blocked and Hole slots hide it.
		/// </summary>
		public virtual TileSlot.Type SlotType
		{
			get
			{
				return _slotType;
			}
			set
			{
				_slotType = value;

				if (boardBackground != null)
				{
					boardBackground.enabled = _slotType == Type.Normal;
				}
			}
		}
				
		public enum Type
		{
			Normal = 0,
			Blocked,
			Hole,
		}
		
		public Tile TileObject
		{
			get
			{
				return _tileObject;
			}
			set
			{
				// Detaches the old tile only if it is still parented here, so a tile that another
				// slot already adopted is not pulled off that slot.
				if (_tileObject != null && _tileObject.tileBehaviour != null && _tileObject.tileBehaviour.transform.parent == this.gameObject.transform)
				{
					_tileObject.tileBehaviour.transform.parent = null;
				}

				// Assigning through this setter reparents the tile's transform.
				// SetTileObjectPointer changes the reference without touching any transform.
				_tileObject = value;
				if (_tileObject != null && _tileObject.tileBehaviour != null)
				{
					_tileObject.tileBehaviour.transform.parent = this.gameObject.transform;
				}
			}
		}

		public LevelType LevelType
		{
			get;
			set;
		}

		public virtual bool NoBossToss
		{
			get;
			set;
		}

		public virtual bool DeprioritizeFirework
		{
			get;
			set;
		}

		public virtual bool NoSplitter
		{
			get;
			set;
		}
		
		public bool HasTile()
		{
			return TileObject != null;
		}

		public void ResetDamageCount()
		{
			_propertyDamage.Clear();

			if (TileObject != null)
			{
				TileObject.ResetDamageCount();
			}
		}
		
		void OnDisable()
		{
			// Disabling the slot wipes its properties, its tile and its child objects.
			Reset();
		}
		
		public void Initialize()
		{
			Reset();

			// Tutorial overlay starts off disabled
			if (_tutorialOverlay != null)
			{
				_tutorialOverlay.enabled = false;
			}

			UpdateBackground();
		}
		/// <summary>
		/// Clears every per-slot state and destroys child objects. The background and the tutorial
		/// overlay are kept, and the slot type goes back to Normal.
		/// </summary>
		public void Reset()
		{
			if (this.properties == null) {
				this.properties = new Dictionary<TileSlotPropertyType, TileSlotProperty>();
			} else {
				this.properties.Clear();
			}

			if (_tileObject != null && _tileObject.PrimaryProperty != null)
			{
				// The primary property is destroyed before DestroyChildren removes the tile's own
				// object.
				_tileObject.PrimaryProperty.DestroyGameObject(false, false);
			}

			DestroyChildren();
			SlotType = Type.Normal;
			// Set through the field, not the setter, because the tile's object was a child and is
			// already being destroyed.
			_tileObject = null;
		}

		public void DestroyChildren()
		{
			var numChildren = this.gameObject.transform.childCount;

			// Destroy all children except the background and the tutorial overlay
			for (int ii = (numChildren - 1); ii >= 0; --ii)
			{
				GameObject child = this.gameObject.transform.GetChild(ii).gameObject;

				// Don't destroy background go's
				if ((boardBackground != null) && (child == boardBackground.gameObject))
				{
					continue;
				}

				// Don't destroy tutorial overlay
				if ((_tutorialOverlay != null) && (child == _tutorialOverlay.gameObject))
				{
					continue;
				}
				
				Destroy(child);
			}
		}

		/// <summary>
		/// The slot's reference is cleared at once, so the slot reads as empty during the delay.
		/// The tile stays in tilesMarkedForDestruction until the coroutine has destroyed it.
		/// </summary>
		public void DestroyTile(float delay, bool playParticles, bool isRecipe, AppBoardController boardController)
		{
			if (TileObject == null) {
				return;
			}
			
			// Passing null particles makes the coroutine destroy the tile right after the delay.
			StartCoroutine(DestroyTileAfterDelay(delay, TileObject, playParticles ? TileObject.RemovalParticles : null, isRecipe, boardController));
			boardController.levelState.tilesMarkedForDestruction.Add(TileObject);
			TileObject = null;
		}

		public IEnumerator DestroyTileAfterDelay(float delay, Tile tile, List<ParticleDescriptor> removalParticles, bool isRecipe, AppBoardController boardController)
		{
			yield return new WaitForSeconds(delay);

			SetTargetingHighlight(false);
			
			if (removalParticles != null && removalParticles.Count > 0)
			{
				var enumerator = removalParticles.GetEnumerator();
				// Guards against destroying the tile twice. Whichever comes first destroys it: the
				// first effect-load callback or the first descriptor without a file name.
				var tileDestroyed = false;
				while (enumerator.MoveNext()) {
					if (enumerator.Current.fileName != null) {
						PlaySpecificEffect(enumerator.Current.fileName, enumerator.Current.specialTileType, () => {
							if (!tileDestroyed) {
								DestroyTileImmediately(tile, isRecipe);
								tileDestroyed = true;
							}
						});
					} else {
						if (!tileDestroyed) {
							DestroyTileImmediately(tile, isRecipe);
							tileDestroyed = true;
						}
					}
				}
			}
			else
			{
				DestroyTileImmediately(tile, isRecipe);
			}
			
			boardController.levelState.tilesMarkedForDestruction.Remove(tile);
		}
		
		private void DestroyTileImmediately(Tile tile, bool isRecipe)
		{
			tile.PrimaryProperty.DestroyGameObject(true, isRecipe);
			Destroy(tile.tileBehaviour.gameObject);
		}
		
		/// <summary>
		/// A null argument sorts before any slot, and a non-TileSlot argument throws. Example:
		/// (1,5) &lt; (2,0) &lt; (2,3).
		/// </summary>
		public int CompareTo(object other)
		{
			if (other == null)
			{
				return 1;
			}
			
			var otherBoardPoint = other as TileSlot;
			if (otherBoardPoint == null)
			{
				throw new ArgumentException();
			}
			
			if (this.X < otherBoardPoint.X)
			{
				return -1;
			}
			
			if (this.X > otherBoardPoint.X)
			{
				return 1;
			}
			
			if (this.Y < otherBoardPoint.Y)
			{
				return -1;
			}
			
			if (this.Y > otherBoardPoint.Y)
			{
				return 1;
			}

			return 0;
		}
		
		/// <summary>
		/// True when the two cells share a row or a column and are at most one apart. Identical
		/// coordinates also return true. Examples: (3,4)/(4,4) true, (3,4)/(4,5) false.
		/// </summary>
		public static bool AreAdjacent(int x, int y, int otherX, int otherY)
		{
			if (otherX != x && otherY != y)
			{
				return false;
			}
			
			if (System.Math.Abs(otherX - x) > 1 || System.Math.Abs(otherY - y) > 1)
			{
				return false;
			}
			
			return true;
		}

		void PlaySpecificEffect(string prefabName, SpecialTileType specialType, System.Action onParticleLoaded = null)
		{
			PrefabLoader.InstantiateOnObject(
				this.gameObject, 
				prefabName, 
				delegate(GameObject loadedObject){
					var oneShot = loadedObject.GetComponent<OneShotParticle>();
					if (oneShot != null) {
						// Loaded one-shot effects are pooled under their prefab name with a limit
						// of 20. The callback runs even when the object has no OneShotParticle.
						oneShot.shouldPool = true;
						oneShot.limit = 20;
						oneShot.prefabName = prefabName;
					}
					if (onParticleLoaded != null) {
						onParticleLoaded();
					}
				}
			); 
		}

		public Vector3 WorldPosition()
		{
			return this.transform.position;
		}

		public bool CanContainTile()
		{
			if (SlotType == Type.Blocked) {
				return false;
			}
			return true;
		}

		public bool ShouldUpdateFalling() {
			if (!TileCanFall()) {
				return false;
			}
			
			// TileObject is non-null here because TileCanFall returned true.
			if (!TileObject.ReachedDestinationAtNextFrame()) {
				return false;
			}

			return true;
		}

		// This method specifically checks the state of the falling logic alone
		public bool TileCanFall()
		{
			if (TileObject == null) {
				return false;
			}
			
			if (!TileObject.CanFall()) {
				return false;
			}

			if (this.properties.Count > 0) {
				var enumerator = this.properties.GetEnumerator();
				while (enumerator.MoveNext()) {
					if (!enumerator.Current.Value.TileCanFall(this.TileObject)) {
						return false;
					}
				}
			}
			
			return true;
		}

		public void FallTileToSlot(TileSlot newSlot)
		{
			if (TileObject == null) {
				return;
			}
			
			// A drop ingredient landing on a drop target sinks half a unit and gets a splash per
			// ingredient type. Other types keep their current landingParticle.
			TileObject.AssignSlot(newSlot);
			var targetIsDropTarget = newSlot.properties.ContainsKey(TileSlotPropertyType.DropTarget);
			var primaryProperty = TileObject.PrimaryProperty.PropertyType();
			if (primaryProperty == TilePrimaryPropertyType.DropIngredient && targetIsDropTarget) {
				TileObject.destination += new Vector3(0, -0.5f, 0);
				TilePrimaryPropertyDropIngredient property = TileObject.PrimaryPropertyForType<TilePrimaryPropertyDropIngredient>();
	
	            switch (property.message.type)
	            {
		            case DropIngredientType.Type1:
						TileObject.landingParticle = "drop_ingredient1_splash";
						break;
		            case DropIngredientType.Type2:
						TileObject.landingParticle = "drop_ingredient2_splash";
						break;
		            case DropIngredientType.Type3:
						TileObject.landingParticle = "drop_ingredient3_splash";
						break;
		            case DropIngredientType.Type4:
						TileObject.landingParticle = "drop_ingredient4_splash";
						break;
	            }
				TileObject.landingSound = "sfx_goal_collect_drop.wav";
			}
			TileObject.MakeFall();
			// Runs through the setter, which detaches the transform only if AssignSlot left the
			// tile parented here.
			TileObject = null;
		}


		/// <summary>
		/// Each wall is stored on one slot only: WallTop on the slot with the larger Y, WallRight
		/// on the slot with the smaller X. Argument order does not matter. Slots that are not
		/// adjacent return false. Example: (2,4)/(2,5) checks WallTop on (2,5); (1,3)/(2,3) checks
		/// WallRight on (1,3).
		/// </summary>
		public static bool HasWallBetweenAdjacentSlots(TileSlot slot1, TileSlot slot2) {
			
			if (slot1.X == slot2.X) {
			
				// Check if the tile is against a wall on the editing (topbottom) side
				// The wall belongs to the top side Y coord, so its a top wall of the bottom item, or bottom of the top item
				int diff = slot2.Y - slot1.Y;
				if (diff == -1) {
					// slot2 is the top node
					return slot1.properties.ContainsKey(TileSlotPropertyType.WallTop);
				} else if (diff == 1) {
					// slot1 is the top node
					return slot2.properties.ContainsKey(TileSlotPropertyType.WallTop);
				}
			} else if (slot1.Y == slot2.Y) {
			
				// Check if the tile is against a wall on the editing (topbottom) side
				// The wall belongs to the left side X coord, so its a left wall of the right item, or a right wall of the left item
				var diff = slot2.X - slot1.X;
				if (diff == -1) {
					// slot2 is the left node
					return slot2.properties.ContainsKey(TileSlotPropertyType.WallRight);
				} else if (diff == 1) {
					// slot1 is the left node
					return slot1.properties.ContainsKey(TileSlotPropertyType.WallRight);
				}
			}
			return false;
		}

		/// <summary>
		/// Requires this slot to hold a tile. Slot properties can veto the swap before the tile is
		/// asked.
		/// </summary>
		public bool CanBeSwapped(Tile otherTile)
		{
			// Properties first
			if (this.properties.Count > 0) {
				var enumerator = this.properties.GetEnumerator();
				while (enumerator.MoveNext()) {
					if (!enumerator.Current.Value.TilesCanBeSwapped(TileObject, otherTile)) {
						return false;
					}
				}
			}
			return TileObject.CanBeSwapped();
		}
		
		/// <summary>
		/// Requires this slot to hold a tile. Only the other slot's tile is null-checked.
		/// </summary>
		public bool CanMatchWith(TileSlot otherSlot)
		{
			if (otherSlot == null || otherSlot.TileObject == null)
			{
				return false;
			}

			// Properties first
			if (this.properties.Count > 0) {
				var enumerator = this.properties.GetEnumerator();
				while (enumerator.MoveNext()) {
					if (!enumerator.Current.Value.CanMatch()) {
						return false;
					}
				}
			}

			return TileObject.CanMatchWith(otherSlot.TileObject);
		}

		public void SwapTilesWithSlot(TileSlot otherSlot)
		{
			Tile otherTile = otherSlot.TileObject;

			// Swaps references only. Neither tile's transform parent changes here.
			otherSlot.SetTileObjectPointer(this.TileObject);
			this.SetTileObjectPointer(otherTile);
		}

		public bool Reshufflable() {
			if (TileObject == null) {
				return false;
			}
			
			// Properties first
			if (this.properties.Count > 0) {
				var enumerator = this.properties.GetEnumerator();
				while (enumerator.MoveNext()) {
					if (!enumerator.Current.Value.TileReshufflable()) {
						return false;
					}
				}
			}
			if (!TileObject.Reshufflable()) {
				return false;
			}
			return true;
		}

		public SpecialSwapType SwapSpecialEffectWithSlot(TileSlot otherSlot)
		{
			if (TileObject == null) {
				return SpecialSwapType.None;
			}
			if (otherSlot.TileObject == null) {
				return SpecialSwapType.None;
			}
			
			TilePrimaryPropertyType myType = TileObject.PrimaryProperty.PropertyType();
			TilePrimaryPropertyType otherType = otherSlot.TileObject.PrimaryProperty.PropertyType();
			
			// Special swaps apply only when both tiles are Colored or Special.
			if (myType != TilePrimaryPropertyType.Colored && myType != TilePrimaryPropertyType.Special) {
				return SpecialSwapType.None;
			}
			if (otherType != TilePrimaryPropertyType.Colored && otherType != TilePrimaryPropertyType.Special) {
				return SpecialSwapType.None;
			}
			
			return SpecialSwapFactory.SwapSpecialEffectForTiles(TileObject, otherSlot.TileObject);
		}
		

		//This method is meant to check if a tile should be updated, after being involved in zero or multiple matches
		public bool TileCanBeUpdatedAfterMatch(MatchedTiles match)
		{
			if (TileObject == null) {
				return false;
			}
			
			// Properties first
			if (this.properties.Count > 0) {
				var enumerator = this.properties.GetEnumerator();
				while (enumerator.MoveNext()) {
					if (!enumerator.Current.Value.TileCanBeUpdatedWithMatch(this, match)) {
						return false;
					}
				}
			}

			return true;
		}

		public AffectedProperties PropertiesAffectedBySpecialTileType(SpecialTileType specialTileType)
		{
			AffectedProperties props = new AffectedProperties();

			// A Chain on the slot shields the slot properties and the tile, so the result is
			// empty.
			if (this.properties.ContainsKey(TileSlotPropertyType.Chain))
			{
				// Properties can affect the ability of special tiles to touch them
				return props;
			}

			var enumerator = this.FilteredProperties().GetEnumerator();
			while (enumerator.MoveNext()) {
				if (!enumerator.Current.TileAffectedBySpecialTileType(specialTileType)) {
					continue;
				}
				
				props.AddSlotProperty(enumerator.Current);
			}
			if (TileObject != null && TileObject.AffectedBySpecialTileType(specialTileType)) {
				props.tilePrimaryProperty = TileObject.PrimaryProperty;
			}
			return props;
		}

		public AffectedProperties PropertiesAffectedBySpecialSwapType(SpecialSwapType swapType)
		{
			AffectedProperties props = new AffectedProperties();

			if (this.properties.ContainsKey(TileSlotPropertyType.Chain))
			{
				// Properties can affect the ability of special tiles to touch them
				return props;
			}

			var enumerator = this.FilteredProperties().GetEnumerator();
			while (enumerator.MoveNext()) {
				if (!enumerator.Current.TileAffectedBySpecialSwapType(swapType)) {
					continue;
				}
				
				props.AddSlotProperty(enumerator.Current);
			}
			if (TileObject != null && TileObject.AffectedBySpecialSwapType(swapType)) {
				props.tilePrimaryProperty = TileObject.PrimaryProperty;
			}
			
			return props;
		}

		public bool TileTriggeredByEndGameBonus()
		{
			if (TileObject == null) {
				return false;
			}
			
			if (TileObject.PrimaryProperty.PropertyType() != TilePrimaryPropertyType.Special) {
				return false;
			}
			
			// Properties first
			if (this.properties.Count > 0) {
				var enumerator = this.properties.GetEnumerator();
				while (enumerator.MoveNext()) {
					if (!enumerator.Current.Value.TileTriggeredByEndGameBonus()) {
						return false;
					}
				}
			}
			return true;
		}
		
		
		//This method returns true if this current tile (in this state of the board) will affect this given adjacentSlot and its tile.
		//This could be true, for instance, if this is a glass tile (cracking) and the adjacent slot contains a non-matching tile (won't break) OR if adjacent
		//slot is a glass tile that hasn't matched yet this turn.
		public bool AffectsAdjacentMatch(TileSlot adjacentSlot)
		{
			if (TileObject == null) {
				return false;
			}
			if (adjacentSlot.TileObject != null && adjacentSlot.TileObject.PrimaryProperty != null) {
				if (!adjacentSlot.TileObject.PrimaryProperty.AffectedByAdjacentMatch(this)) {
					return false;
				}
			}
			
			// Properties first
			if (this.properties.Count > 0) {
				var enumerator = this.properties.GetEnumerator();
				while (enumerator.MoveNext()) {
					if (!enumerator.Current.Value.TileAffectsAdjacentMatch(adjacentSlot)) {
						return false;
					}
				}
			}
			return true;
		}

		//This method returns true if this current tile is in a state that affected an adjacent match. 
		//This could be true if this tile is a glass tile that cracked
		public bool AffectedByAdjacentMatch()
		{
			if (TileObject == null) {
				return false;
			}
			if (this.properties.Count > 0) {
				var enumerator = this.properties.GetEnumerator();
				while (enumerator.MoveNext()) {
					
					if (!enumerator.Current.Value.TileAffectedByAdjacentMatch()) {
						return false;
					}
				}
			}
			return TileObject.AffectedByAdjacentMatch();
		}

		//We've made a decision that some properties, when they are in place, will block the triggering of other properties. Cages, for example
		//will block Trapped properties from getting removed. As such, when we decide whether a property will get updated, we should check
		//this list of "blocked" properties. 
		private HashSet<TileSlotPropertyType> _blockedProperties = new HashSet<TileSlotPropertyType>();
		private List<TileSlotProperty> _filteredProperties = new List<TileSlotProperty>();
		/// <summary>
		/// Returns the live Values collection when nothing is blocked. Otherwise it returns a
		/// reused list that the next call overwrites. Do not keep the result or enumerate it while
		/// properties change.
		/// </summary>
		private IEnumerable<TileSlotProperty> FilteredProperties()
		{
			_blockedProperties.Clear();
			if (this.properties.Count > 0) {
				var propertyEnumerator = this.properties.GetEnumerator();
				while (propertyEnumerator.MoveNext()) {
					if (propertyEnumerator.Current.Value.BlockedTileSlotPropertyTypes == null) {
						continue;
					}
					var blockEnumerator = propertyEnumerator.Current.Value.BlockedTileSlotPropertyTypes.GetEnumerator();
					while (blockEnumerator.MoveNext()) {
						_blockedProperties.Add(blockEnumerator.Current);
					}
				}
			}
			
			if (_blockedProperties.Count == 0) {
				return this.properties.Values;
			}
			
			// Return all unblocked props.
			_filteredProperties.Clear();
			var enumerator = this.properties.GetEnumerator();
			while (enumerator.MoveNext()) {
				if (_blockedProperties.Contains(enumerator.Current.Key)) {
					continue;
				}
				
				_filteredProperties.Add(enumerator.Current.Value);
			}
			return _filteredProperties;
		}

		public T Property<T>(TileSlotPropertyType type) where T: TileSlotProperty
		{
			TileSlotProperty property;
			properties.TryGetValue(type, out property);
			// Null when the type is absent or the stored property is not a T.
			return property as T;
		}

		//This method updates this tileslot, based on the collection of matches that happened on the board in a turn. It is important that this update happens in
		//the correct order. The matches list passed in will be ordered correctly, and all of the updating that is done within this method should be done in the same order.
		Dictionary<TileSlotPropertyType, int> _propertyDamage = new Dictionary<TileSlotPropertyType, int>();
		Dictionary<TileSlotPropertyType, float> _removalDelays = new Dictionary<TileSlotPropertyType, float>();
		List<MatchedTiles> _matchesThatAffectTile = new List<MatchedTiles>();
		/// <summary>
		/// Matches must arrive in turn order. _propertyDamage persists across calls until
		/// ResetDamageCount. maxDamage caps damaging updates per property type, and a value of 0 or
		/// less means no cap. Example: with maxDamage 1, a type damaged once is skipped for every
		/// later match until the reset.
		/// </summary>
		public void UpdateWithMatches(AppBoardController boardController, List<MatchedTiles> matches)
		{
			_matchesThatAffectTile.Clear();
			_removalDelays.Clear();
			var maxDamage = boardController.levelState.maxDamagePerProperty;
			
			var matchesEnumerator = matches.GetEnumerator();
			while (matchesEnumerator.MoveNext()) {
				var match = matchesEnumerator.Current;
				
				AffectedProperties affectedProperties = null;
				
				// Some tiles (such as pinatas) can only be removed by slot tile properties. If the tile cannot be affected by the match (i.e.
				// pinata is matched by itself) then do not attempt to run the slot properties.
				if (this.TileObject == null || this.TileObject.PrimaryProperty.AffectUnderlyingSlotOnMatch()) {
					var enumerable = this.properties.Values as IEnumerable<TileSlotProperty>;
					
					// If affected properties are registered for this slot then the match specified that it should remove stuff.
					if (match.affectedProperties.ContainsKey(this)) {
						affectedProperties = match.affectedProperties[this];
						enumerable = affectedProperties.slotProperties;
					}
	
					if (enumerable != null) {
						var enumerator = enumerable.GetEnumerator();
						while (enumerator.MoveNext()) {
							var property = enumerator.Current;
							var damageCount = _propertyDamage.GetValueOrDefault(property.PropertyType);
							if (damageCount == maxDamage && maxDamage > 0) {
								continue;
							}
							
							// If the property updates and will damage, then record it and update the damage.
							if (property.UpdateWithMatch(this, match)) {
								_propertyDamage.Update(property.PropertyType, damageCount + 1);
							}
							if (property.ShouldBeRemoved()) {
								// If several matches make a property removable, the last one sets
								// the removal delay.
								_removalDelays.Update(property.PropertyType, match.RemovalDelay);
							}
						}
					}
				}
				
				//Bosses can interact with a slots tileobject, in that the tileobject may need to know if a
				//boss did something to it. This is the method to handle that.
				boardController.UpdateGameWithMatchAtSlot(this, match);

				if (this.TileCanBeUpdatedAfterMatch(match))
				{
					// No affected properties, add the match
					if (affectedProperties == null || affectedProperties.tilePrimaryProperty != null) {
						// The tile gets the match unless the match targeted specific slot
						// properties without including the tile's primary property.
						_matchesThatAffectTile.Add(match);
					}
				}
			}
			
			// Detect properties that need removal
			RemoveProperties(boardController, _removalDelays);
			
			// Now that all properties have been updated, update the tileobject if it's still here.
			if (_matchesThatAffectTile.Count == 0)
			{
				return;
			}
			
			if (TileObject == null) {
				return;
			}
			
			// Returns the match that removes the tile, or null if the tile stays.
			var tileRemovalMatch = TileObject.UpdateWithMatches(boardController, _matchesThatAffectTile);
			if (tileRemovalMatch == null)
			{
				return;
			}
			
			boardController.UpdateGameWithTileRemovalAtSlot(this, tileRemovalMatch);

			//If this tile was part of a target list, we need to add some particle effect system that will run, so the player knows the boss target is taken out.
			if (boardController.levelState.bossTargets.Contains(this))
			{
				boardController.levelState.bossTargets.Remove(this);
				PrefabLoader.InstantiateOnObject(this.gameObject, AssetRegistry.Instance.GetAssetName("BOSS_TARGET_CLEAR"), null);
			}

			if (TileObject.PrimaryProperty.PropertyType() == TilePrimaryPropertyType.Special) {
				//Handle the logic of what special tile does when it's removed from a match
				var specialProperty = TileObject.PrimaryPropertyForType<TilePrimaryPropertySpecial>();
				if (!specialProperty.specialTile.shouldNotApply && !specialProperty.specialTile.AutoActivate()){
					specialProperty.specialTile.Apply(this, boardController, tileRemovalMatch.activatingSpecial);
				}
			}
			
			// If blasters are involved then their delay depends on distance
			var blasterDelay = 0f;
			if (tileRemovalMatch.activatingSpecial != null && tileRemovalMatch.activatingSpecial.origin != null && tileRemovalMatch.activatingSpecial.ActivatedByBlaster()) {
				// Example: a tile 3 cells from the blaster origin waits an extra 3 ×
				// animationDistanceDelay.
				blasterDelay = Distance(tileRemovalMatch.activatingSpecial.origin) * BoardAnimationBlaster.animationDistanceDelay;
			}
								
			//Handle removing the tile game object, but delay it for a second, so the being removed animation can play
			DestroyTile(tileRemovalMatch.RemovalDelay + blasterDelay, true, boardController.IsRecipeType(TileObject.PrimaryProperty.RecipeAmountMessage), boardController);
		}

		public void AddProperty(TileSlotPropertyType type, TileSlotProperty property)
		{
			// worldPositionStays is false, so the property keeps its local offset. It replaces any
			// entry of the same type in the map.
			property.transform.SetParent(transform, false);
			properties.Update(type, property);
		}
		
		public void RemoveProperties(AppBoardController boardController, Dictionary<TileSlotPropertyType, float> removalDelays)
		{
			// Keys are collected first because removing from a dictionary while enumerating it
			// throws. A missing delay entry means 0.
			var propertiesToRemove = new List<TileSlotPropertyType>();
			var propertiesEnumerator = this.properties.GetEnumerator();
			while (propertiesEnumerator.MoveNext()) {
				var property = propertiesEnumerator.Current;
				if (property.Value.ShouldBeRemoved()) {
					propertiesToRemove.Add(propertiesEnumerator.Current.Key);
				}
			}
			
			var removalEnumerator = propertiesToRemove.GetEnumerator();
			while (removalEnumerator.MoveNext()) {
				RemoveProperty(removalEnumerator.Current, boardController, removalDelays.GetValueOrDefault(removalEnumerator.Current));
			}
		}
		
		/// <summary>
		/// The entry leaves the map at once, but its object is destroyed after the delay. A null
		/// boardController counts as not a recipe.
		/// </summary>
		public void RemoveProperty(TileSlotPropertyType typeToRemove, AppBoardController boardController, float delay = 0)
		{
			if (!this.properties.ContainsKey(typeToRemove)) {
				return;
			}
			
			var property = this.properties[typeToRemove];
			bool isRecipe = boardController == null ? false : boardController.IsRecipeType(property.RecipeAmountMessage);
			StartCoroutine(DestroyPropertyAfterDelay(property, isRecipe, delay));
			this.properties.Remove(typeToRemove);
		}
		
		private IEnumerator DestroyPropertyAfterDelay(TileSlotProperty property, bool isRecipe, float delay)
		{
			yield return new WaitForSeconds(delay);
			
			property.PlayRemovalParticles(this.gameObject);
			property.DestroyGameObject(isRecipe);
		}

		// Boss Toss Appearance
		GameObject _targetingHighlight;
		public void SetTargetingHighlight(bool turnOn) 
		{
			// Prefab loading may finish later. The callback checks the flag at that time, so a
			// highlight turned off before it loaded is discarded.
			_isBossTossTargeted = turnOn;
			if (_targetingHighlight == null) {
				if (turnOn) {
					var highlightName = AssetRegistry.Instance.GetAssetName("BOSS_TARGET");
					PrefabLoader.InstantiateOnObject(this.gameObject, highlightName, delegate(GameObject loadedObject) {
						if (_isBossTossTargeted) {
							_targetingHighlight = loadedObject;
						} else {
							Destroy(loadedObject);
						}
					});
				}
			} else {
				if (!_isBossTossTargeted) {
					Destroy(_targetingHighlight);
				}
			}
		}

		public bool IsTargeted()
		{
			return _isBossTossTargeted;
		}

		/// <summary>
		/// Materials are indexed as normal-even, normal-odd, glass-even, glass-odd, in a
		/// checkerboard. Example: Glass at (3,4) uses 2 + 7 % 2 = 3. At least levelType + 2 entries
		/// are required.
		/// </summary>
		public void UpdateBackground()
		{
			var levelType = (this.LevelType == LevelType.Glass) ? 2 : 0;
			if (boardBackgroundMaterials == null || boardBackgroundMaterials.Length < (levelType+2)) {
				return;
			}
			
			boardBackground.material = boardBackgroundMaterials[levelType + (X+Y)%2];
		}

		public void SetTutorialOverlayEnabled(bool enabled)
		{
			// The overlay is only toggled on Normal slots.
			if (SlotType != TileSlot.Type.Normal)
			{
				return;
			}

			_tutorialOverlay.enabled = enabled;
		}

		/// <summary>
		/// The tile remover skips Blocked, Hole and chained slots, and hits Glass or Trapped even
		/// without a tile. The type destroyer needs a coloured tile with no Trapped or Chain. Other
		/// bonus types always return true.
		/// </summary>
		public bool AffectedByBoost(BonusType bonusType)
		{
			switch (bonusType)
			{
				case BonusType.BonusTypeTileRemover:
					if (SlotType == Type.Blocked ||
					    SlotType == Type.Hole)
					{
						return false;
					}
					
					if (this.properties.ContainsKey(TileSlotPropertyType.Chain))
					{
						return false;
					}

					//glass always breaks
					if (this.properties.ContainsKey(TileSlotPropertyType.Glass) ||
					    this.properties.ContainsKey(TileSlotPropertyType.Trapped))
					{
						return true;
					}
					
					if (TileObject == null) {
						return false;
					}
					
					switch (TileObject.PrimaryProperty.PropertyType()) {
						case TilePrimaryPropertyType.Chargeable:
						{
							var property = TileObject.PrimaryPropertyForType<TilePrimaryPropertyChargeable>();
							if (property.FullyCharged())
							{
								return false;
							}
							break;
						}
						case TilePrimaryPropertyType.Control:
						{
							var property = TileObject.PrimaryPropertyForType<TilePrimaryPropertyControl>();
							if (property.IsOn())
							{
								return false;
							}
							break;
						}
						case TilePrimaryPropertyType.FireworkPad:
							return false;
					}

					break;
				case BonusType.BonusTypeTypeDestroyer:
					if (TileObject == null)
					{
						return false;
					}
					
					if (this.properties.ContainsKey(TileSlotPropertyType.Trapped) || this.properties.ContainsKey(TileSlotPropertyType.Chain))
					{
						return false;
					}
					
					if (!TileObject.PrimaryProperty.AffectedBySpecialTileType(SpecialTileType.TypeDestroyer))
					{
						return false;
					}
					
					if (TileObject.TileColor == Tile.Color.None)
					{
						return false;
					}

					break;
			}
			return true;
		}
		
		public bool CanBeTargetedByPinata()
		{
			if (SlotType == Type.Blocked ||
			    SlotType == Type.Hole)
			{
				return false;
			}
			
			if (this.properties.Count > 0) {
				var enumerator = this.properties.GetEnumerator();
				while (enumerator.MoveNext()) {
					if (!enumerator.Current.Value.CanBeTargetedByPinata()) {
						return false;
					}
				}
			}
			
			if (TileObject != null && !TileObject.PrimaryProperty.AffectedByPinata()) {
				return false;
			}
			
			return true;
		}
		
		public bool CanBeTargetedByBurrow()
		{
			if (SlotType == Type.Blocked ||
			    SlotType == Type.Hole)
			{
				return false;
			}
			
			if (this.properties.Count > 0) {
				var enumerator = this.properties.GetEnumerator();
				while (enumerator.MoveNext()) {
					if (!enumerator.Current.Value.CanBeTargetedByBurrow()) {
						return false;
					}
				}
			}

			if (TileObject != null && !TileObject.PrimaryProperty.AffectedByBurrow()) {
				return false;
			}
			
			return true;
		}

		public bool CanBeTargetedBySplitter()
		{
			if (NoSplitter)
			{
				return false;
			}
			
			if (SlotType == Type.Blocked ||
			    SlotType == Type.Hole)
			{
				return false;
			}
			
			if (this.properties.Count > 0) {
				var enumerator = this.properties.GetEnumerator();
				while (enumerator.MoveNext()) {
					if (!enumerator.Current.Value.CanBeTargetedBySplitter()) {
						return false;
					}
				}
			}

			if (TileObject != null && !TileObject.PrimaryProperty.AffectedBySplitter()) {
				return false;
			}
			
			return true;
		}

		public bool CanBeTargetedBySpreadable()
		{
			if (TileObject == null) {
				return false;
			}
			
			if (!TileObject.PrimaryProperty.AffectedBySpreadable()) {
				return false;
			}
			
			if (this.properties.Count > 0) {
				var enumerator = this.properties.GetEnumerator();
				while (enumerator.MoveNext()) {
					if (!enumerator.Current.Value.CanBeTargetedBySpreadable()) {
						return false;
					}
				}
			}

			return true;
		}
		
		/// <summary>
		/// Counts prioritized slot properties, plus one if the tile is prioritized. Requires a
		/// tile. Example: 3 properties with one not prioritized and a prioritized tile gives 3.
		/// </summary>
		public int FireworkPropertyCount()
		{
			var count = properties.Count;
			if (count > 0) {
				var enumerator = this.properties.GetEnumerator();
				while (enumerator.MoveNext()) {
					if (!enumerator.Current.Value.PrioritizedForFirework()) {
						count--;
					}
				}
			}
			
			if (TileObject.PrimaryProperty.PrioritizedByFirework()) {
				count++;
			}
			return count; 
		}

		public void SetTileObjectPointer(Tile newTile)
		{
			_tileObject = newTile;
		}

		public float Distance(TileSlot other)
		{
            // Euclidean grid distance. Example: (0,0) to (3,4) is 5.
            return Mathf.Sqrt(Mathf.Pow(X - other.X, 2) + Mathf.Pow(Y - other.Y, 2));
		}
		
		[SerializeField]
		protected TileSlot.Type _slotType;

		List<ITileSlot> _neighbors = new List<ITileSlot>();
		Tile _tileObject;

		bool _isBossTossTargeted;
		public MeshRenderer boardBackground;
		public Material[] boardBackgroundMaterials;
		
		[SerializeField]
		MeshRenderer _tutorialOverlay;
		
		/// <summary>
		/// Holds at most one property per type. AddProperty parents their objects to this slot, so
		/// DestroyChildren removes them.
		/// </summary>
		public Dictionary<TileSlotPropertyType, TileSlotProperty> properties = new Dictionary<TileSlotPropertyType, TileSlotProperty>();
	}
}
