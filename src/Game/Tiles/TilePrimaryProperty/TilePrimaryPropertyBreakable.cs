using System.Collections;
using Belsavel.Core.Protobuf;
using UnityEngine;
using Belsavel.Game;
using Belsavel.Game.Anim;
using Belsavel.Core;
using Belsavel.Audio;
using System.Collections.Generic;

namespace Belsavel.Game
{
    /* Breakable object */
    public class TilePrimaryPropertyBreakable : ITilePrimaryProperty
    {		
		//server data
        public TilePrimaryPropertyBreakableMessage message;
        
		/* Object containing the GUI */
        public GameObject gameObject;
                
        //ui data 
        private MeshRenderer _renderer;

        List<ParticleDescriptor> _removalParticles;
        string _damageParticleName;
        
        /// <summary>
        /// Get on-demand, cached mesh renderer to toggle the material with each tap
        /// </summary>
        /// <value>The renderer.</value>
        private MeshRenderer Renderer
        {
            get {
                // Looked up lazily because the prefab lands under gameObject only after loading. A
                // null result is retried on the next read.
                if (_renderer == null && gameObject != null) { _renderer = gameObject.GetComponentInChildren<MeshRenderer>(); }
                return _renderer;
            }
        }

        public static string IngredientImage(Tile.Color tileColor)
        {
            // A color whose value is 3 gives "colbreakable_col3_ui.png".
            return tileColor == Tile.Color.None ? "breakable1_ui.png" : string.Format("colbreakable_col{0}_ui.png", (int)tileColor);
        }
        
		public RecipeAmountMessage RecipeAmountMessage
		{
			get { return message.RecipeAmountMessage; }
		}
		
        public TilePrimaryPropertyType PropertyType()
        {
            return TilePrimaryPropertyType.Breakable;
        }

        public List<ParticleDescriptor> RemovalParticles
        {
            get
            {
                // Built on first read and then kept, so it holds the particle name for
                // message.color at that moment.
                if (_removalParticles == null)
                {
                    _removalParticles = new List<ParticleDescriptor>();
                    _removalParticles.Add(new ParticleDescriptor(_DamageParticleName, SpecialTileType.None));
                }

                return _removalParticles;
            }
        }

        string _DamageParticleName
        {
            get
            {
                // A null name from the registry is requested again on the next read. A color whose
                // value is 3 uses the key COLORED_BREAKABLE_3_POP.
                if(_damageParticleName == null)
                {
                    if (message.color == Tile.Color.None)
                    { _damageParticleName = AssetRegistry.Instance.GetAssetName("BREAKABLE_POP"); }
                    else
                    { _damageParticleName = AssetRegistry.Instance.GetAssetName(string.Format("COLORED_BREAKABLE_{0}_POP", (int)message.color)); }
                }

                return _damageParticleName;
            }
        }

        public void SetupWithMessage(ProtobufMessage msg)
        {
            // The cast throws if msg is another message type.
            message = new TilePrimaryPropertyBreakableMessage((TilePrimaryPropertyBreakableMessage)msg);
        }

		/* Instantiates the prefab tied to this primary property */
		public void SetupGameObject(Tile parent, ITileProperty previousPrimaryProperty)
		{
            // Destroy old game object
            DestroyGameObject(false, false);
						
			//create game object parent to the prefab
			gameObject = new GameObject();
			//transform.parent refers to Gui GameObject
			gameObject.transform.SetParent(parent.tileBehaviour.transform, false);

            TileToPrefabMapMessage map = AppConstants.Instance.TilePrefabs;
            string prefabName = map.propertyTiles.data[5];
            PrefabLoader.InstantiateOnObject(gameObject, prefabName, delegate(GameObject loadedObject) {                
                //destroy old object underneath
                if (previousPrimaryProperty != null)
                {
                    // The previous property's object is removed only once the new prefab has
                    // loaded, so the tile is not left empty while loading.
                    previousPrimaryProperty.DestroyGameObject(false, false);
                }                

                //load material and attach it
                UpdateMaterialForCount();
            });                
		}

		/* Destroys game object tied to this primary property */
        public void DestroyGameObject(bool shouldScore, bool isRecipe)
        {
            if (gameObject == null)
            {
                return;
            }
            
            // Reached only when an object exists, so a repeated call neither destroys nor scores
            // again.
            Object.Destroy(gameObject);
            gameObject = null;

            if (shouldScore)
            {
                if (isRecipe)
                {
                    ScoreCalculator.TriggerScoreUpdatedForType(ScoreCalculator.ScoreType.RecipeProperty);
                }
                else
                {
                    ScoreCalculator.TriggerScoreUpdatedForType(ScoreCalculator.ScoreType.PropertyRemoval);
                }
            }
        }              	

        /* When this class gets copied on an update, it needs to implement this to copy */
        public ProtobufMessage MessageCopy()
        {
            return new TilePrimaryPropertyBreakableMessage(message);
        }

        /*
         * Give chance to update internal state based on match
         * Returns true if tile was updated
         */
        public bool UpdateWithMatch(Tile t, MatchedTiles match, float delay)
        {
            //already broken
            if (message.count == 0)
            {
                // A count of 0 stops further decrements, so the count never goes below zero on
                // this path and callers see false.
                return false;
            }
            
            //case 3) Tile remover - ApplyTileWithNoMergeEffectIfPossible
            if (match != null && match.activatingSpecial != null && match.activatingSpecial.bonusType == BonusType.BonusTypeTileRemover)
            {
                // A tile remover forces the count to 1 so the single decrement below breaks it
                // outright, e.g. 4 becomes 1 and then 0.
                message.count=1;
            }
            
            //break
            DecrementCount(t.tileBehaviour, delay);
            
            return true;
        }

        public void UpdateWithAdjacentMatch(Tile removedTile, float delay)
        { 
            //case 5) Adjacency
            UpdateWithMatch(removedTile, null, delay);
        }

        /* Determines if the primaryProperty on this tileSlot can be removed or not */
        public bool CanBeRemoved()
        {            
            //can only remove when destroyed
            if (message.count == 0)
            {
                return true;
            }
            
            return false;
        }

        /* Determines if the location where the object with this given primary property should fall */
        public bool CanFall()
        {
            //cant be swapped if it stays in place
            return false;
        }

        /* Can this type of property be swapped */
        public bool CanBeSwapped()
        {
            //cant be swapped if it stays in place
            return false;
        }

		/* Ask if this tile can match with other tile */
        public bool CanMatchWith(Tile t)
        {            
            return false;
        }

        public bool AffectedBySpecialTileType(SpecialTileType specialTileType)
        {
            switch (specialTileType)
            {
                case SpecialTileType.TypeDestroyer:
                    return false;
                default:
                    return true;
            }
        }

        public bool AffectedBySpecialSwapType(SpecialSwapType specialSwapType)
        {            
            switch (specialSwapType)
            {
                case SpecialSwapType.LineBlasterPlusTypeDestroyer:
                case SpecialSwapType.CrossBlasterPlusTypeDestroyer:
                case SpecialSwapType.TypeDestroyer:
                    return false;
                default:
                    return true;
            }
        }

        public bool Reshufflable()
        {
            return false;
        }

        public bool Controllable()
        {
            return false;
        }

        public bool AffectedByAdjacentMatch(TileSlot slot = null)
        {
            if (!slot)
                return true;

            // With no slot, every adjacent match counts. Otherwise a colorless breakable reacts to
            // any tile color, and a colored one only to its own.
            return message.color == Tile.Color.None || slot.TileObject.TileColor == message.color;
        }

        public bool CanBeStackedWithSlotProperty(TileSlotPropertyType slotType)
        {                
            return false;
        }

        public bool AffectedByPinata()
        {
            return false;
        }

        public bool AffectedByBurrow()
        {
            return false;
        }

        public bool AffectedBySplitter()
        {
            return false;
        }  

        public bool AffectedBySpreadable()
        {
            return false;
        }  

        public bool PrioritizedByFirework()
        {
            return true;
        }

        public bool AffectUnderlyingSlotOnMatch()
        {
            return true;
        }

        /*
         * Called when tile is matched while setting up board
         */
        public void IncrementCount()
        {
            message.count++;

            //move back to initial stage
            if (message.count > 5)
            {
                // During setup the count cycles through 1 to 5: a count of 5 becomes 6 and wraps
                // to 1.
                message.count = 1;
            }

            //update material
            UpdateMaterialForCount();
        }
							
        public void DecrementCount(MonoBehaviour caller = null, float delay = 0)
        {
            message.count--;

            //broken at least once
            if (message.count > 0)
            {
                // Only damage that leaves the breakable standing scores here; the hit that reaches
                // 0 does not.
                ScoreCalculator.TriggerScoreUpdatedForType(ScoreCalculator.ScoreType.PropertyDamage);
            }

            // Without a caller the update runs at once even when delay is positive, since the
            // coroutine needs a MonoBehaviour to run on.
            if (caller != null && delay > 0)
            {
                caller.StartCoroutine(TriggerUpdateAfterDelay(delay));
            }
            else
            {
                TriggerUpdate();
            }
        }

        private IEnumerator TriggerUpdateAfterDelay(float delay)
        {
            yield return new WaitForSeconds(delay);
            this.TriggerUpdate();
        }

        private void TriggerUpdate()
        {
            // update material
            UpdateMaterialForCount();
            
            // Read once so the pool name given to the particle matches the prefab actually loaded.
            string prefabName = this._DamageParticleName;

            // particle
            PrefabLoader.InstantiateOnObject(gameObject, prefabName, delegate(GameObject loadedObject) {

                OneShotParticle particle = loadedObject.GetComponent<OneShotParticle>();

                if (particle != null)
                {
                    particle.shouldPool = true;
                    particle.limit = 10;
                    particle.prefabName = prefabName;
                }

            });

            // Play SFX
            AudioController.Instance.PlaySFXNoOverlap("sfx_breakable_hit.wav", 10, 1f);
        }

        /* Shows correct count for object after broken */
        public void UpdateMaterialForCount()
        {            
            // This is null until the prefab has loaded. The load callback in SetupGameObject calls
            // this method again once it has.
            if (Renderer == null)
            {
                return;
            }
            
            //test breaking process
            string materialName = (message.color == Tile.Color.None) ? "breakable" : "colbreakable_col" + (int) message.color + "_";
            // A colorless breakable at count 3 gives "breakable3_material", and color 2 at count 1
            // gives "colbreakable_col2_1_material". A count of 0 is also looked up.
            materialName += message.count + "_material";

            MaterialLoader.LoadMaterialOnObjectWithRenderer(this.gameObject, materialName, Renderer);
        }
    }
}
