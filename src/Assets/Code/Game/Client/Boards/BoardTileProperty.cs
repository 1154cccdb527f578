/*
 * Defines four kinds of primary property that can sit on a board tile: deadweight, drop
 * ingredient, firework pad and pinata. Each answers the rule queries the board makes through
 * ITilePrimaryProperty, such as whether the tile can fall, swap, match or be hit by a given
 * special. SetupWithMessage runs first to take in per-tile state. SetupGameObject then builds an
 * empty holder under the tile, loads the prefab into it asynchronously, and removes the previous
 * property's visual only once the new one has loaded. The firework pad and the pinata also keep
 * mutable state: a pad state and a pinata stage. Their visual refresh can be delayed by a
 * coroutine run on a caller MonoBehaviour.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Belsavel.Core;
using Belsavel.Core.Protobuf;
using UnityEngine;
using Belsavel.Audio;

//-- Priamry Properties --//
namespace Belsavel.Game
{
    /// <summary>
    /// Deadweight matches with no tile, but it can be removed, can fall and can be swapped. When
    /// its removal is scored it also plays a break sound.
    /// </summary>
    public class TilePrimaryPropertyDeadweight : ITilePrimaryProperty
    {
        /// <summary>
        /// This is the holder built by SetupGameObject. It is null before setup and after
        /// DestroyGameObject, and DestroyGameObject uses null to mean there is nothing to tear
        /// down.
        /// </summary>
        public GameObject gameObject;
        /// <summary>
        /// Built on first read of RecipeAmountMessage and then kept for the life of this instance.
        /// </summary>
        RecipeAmountMessage _recipeAmountMessage;
        List<ParticleDescriptor> _removalParticles;
        /// <summary>
        /// This is static, so callers can get the image name without creating a property instance.
        /// </summary>
        public static string IngredientImage()
        {
            return "deadweight_texture.png";
        }

        #region properties
        public RecipeAmountMessage RecipeAmountMessage
        {
            get
            {
                // The message is created once and cached, so every call returns the same object
                // and any change a caller makes to it is seen by later callers.
                if (_recipeAmountMessage == null)
                {
                    _recipeAmountMessage = new RecipeAmountMessage();
                    _recipeAmountMessage.tilePrimaryPropertyType = TilePrimaryPropertyType.Deadweight;

                }
                return _recipeAmountMessage;
            }
        }

        public TilePrimaryPropertyType PropertyType()
        {
            return TilePrimaryPropertyType.Deadweight;
        }

        public List<ParticleDescriptor> RemovalParticles
        {
            get
            {
                // The list is cached with a single fragments descriptor, and the same list
                // instance is returned on every read.
                if (_removalParticles == null)
                {
                    _removalParticles = new List<ParticleDescriptor>();
                    _removalParticles.Add(new ParticleDescriptor("deadweight_fragments", SpecialTileType.None));
                }
                return _removalParticles;
            }
        }
        #endregion

        #region setup
        // deadweight has nothing to setup
        public void SetupWithMessage(ProtobufMessage msg)
        {
        }

        /// <summary>
        /// The old holder is destroyed without scoring so that re-setup never awards points. The
        /// new holder is parented with worldPositionStays false, so it takes the tile's local frame
        /// and does not keep its own world position.
        /// </summary>
        public void SetupGameObject(Tile parent, ITileProperty previousPrimaryProperty)
        {
            DestroyGameObject(false, false);
            gameObject = new GameObject();
            gameObject.transform.SetParent(parent.tileBehaviour.transform, false);

            // The prefab is picked by the integer value of the property type, so the propertyTiles
            // table needs an entry at that index.
            string prefabAsset = AppConstants.Instance.TilePrefabs.propertyTiles.data[(int)TilePrimaryPropertyType.Deadweight];
            // The previous property's visual is destroyed only inside the load callback. The old
            // visual therefore stays on screen until the new prefab exists, and the tile never
            // shows empty.
            PrefabLoader.InstantiateOnObject(gameObject, prefabAsset, (loadedObject) =>
            {
                // Once we have a GameObject loaded we destroy the previous.
                if (previousPrimaryProperty != null)
                    previousPrimaryProperty.DestroyGameObject(false, false);
            });
        }
        #endregion

        /// <summary>
        /// Returning early when there is no object means scoring and sound happen at most once per
        /// built object; later calls do nothing. isRecipe only matters when shouldScore is true,
        /// and it picks which score type is raised.
        /// </summary>
        public void DestroyGameObject(bool shouldScore, bool isRecipe)
        {
            if (gameObject == null)
                return;
            
            GameObject.Destroy(gameObject);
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
                
                Singleton<AudioController>.Instance.PlaySFXNoOverlap("sfx_deadweight_break.wav", 10, 1f);
            }
        }

        /// <summary>
        /// Returns null because deadweight keeps no per-tile state to copy.
        /// </summary>
        public ProtobufMessage MessageCopy()
        {
            return null;
        }

        /// <summary>
        /// Reports true but changes no state.
        /// </summary>
        public bool UpdateWithMatch(Tile t, MatchedTiles match, float delay)
        {
            return true;
        }

        public void UpdateWithAdjacentMatch(Tile removedTile, float delay)
        {
            
        }
        
        public bool CanBeRemoved()
        {
            return true;
        }

        public bool CanFall()
        {
            return true;
        }

        public bool CanBeSwapped()
        {
            return true;
        }

        public bool CanMatchWith(Tile t)
        {
            return false;
        }

        /// <summary>
        /// TypeDestroyer is the one special tile type that leaves deadweight untouched; every other
        /// type affects it.
        /// </summary>
        public bool AffectedBySpecialTileType(SpecialTileType specialTileType)
        {
            if (specialTileType == SpecialTileType.TypeDestroyer)
            {
                return false;
            }

            return true;
        }

        public bool AffectedBySpecialSwapType(SpecialSwapType specialSwapType)
        {
            return true;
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
            return false;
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
    }

    /// <summary>
    /// A drop ingredient can fall, be swapped and be removed, but it cannot match and is not
    /// affected by any special tile type or special swap. Its state and its prefab come from its
    /// message.
    /// </summary>
    public class TilePrimaryPropertyDropIngredient : ITilePrimaryProperty
    {
        /// <summary>
        /// Stays null until SetupWithMessage runs. RecipeAmountMessage, SetupGameObject and
        /// MessageCopy all read it, so setup must come first.
        /// </summary>
        public TilePrimaryPropertyDropIngredientMessage message;
        public GameObject gameObject;

        /// <summary>
        /// Types 1 to 4 map to their UI images; any other value returns null, and callers must
        /// handle that.
        /// </summary>
        public static string IngredientImage(DropIngredientType dropIngredientType)
        {
            switch (dropIngredientType)
            {
                case DropIngredientType.Type1:
                    return "drop_ingredient1_ui.png";
                case DropIngredientType.Type2:
                    return "drop_ingredient2_ui.png";
                case DropIngredientType.Type3:
                    return "drop_ingredient3_ui.png";
                case DropIngredientType.Type4:
                    return "drop_ingredient4_ui.png";
                default:
                    return null;
            }
        }

        #region properties
        public RecipeAmountMessage RecipeAmountMessage
        {
            get
            {
                // Hands back the message's own recipe amount rather than caching a separate one.
                return message.RecipeAmountMessage;
            }
        }

        public TilePrimaryPropertyType PropertyType()
        {
            return TilePrimaryPropertyType.DropIngredient;
        }

        public List<ParticleDescriptor> RemovalParticles
        {
            get
            {
                return null;
            }
        }
        #endregion

        #region setup
        public void SetupWithMessage(ProtobufMessage msg)
        {
            // A new message is built from the incoming one instead of keeping its reference.
            // Because of the as-cast, a message of any other type reaches the constructor as null.
            message = new TilePrimaryPropertyDropIngredientMessage((msg as TilePrimaryPropertyDropIngredientMessage));
        }

        public void SetupGameObject(Tile parent, ITileProperty previousPrimaryProperty)
        {     
            DestroyGameObject(false, false);
            gameObject = new GameObject();
            gameObject.transform.SetParent(parent.tileBehaviour.transform, false);

            // Here the prefab is indexed by the ingredient type from the message rather than by
            // the property type, so each ingredient type needs an entry in dropIngredientTiles.
            string prefabAsset = AppConstants.Instance.TilePrefabs.dropIngredientTiles.data[(int)message.type];
            PrefabLoader.InstantiateOnObject(gameObject, prefabAsset, (loadedObject) =>
            {
                // Once we have a GameObject loaded we destroy the previous.
                if (previousPrimaryProperty != null)
                    previousPrimaryProperty.DestroyGameObject(false, false);
            });
        }
        #endregion

        /// <summary>
        /// The scoring rules match deadweight, but no sound is played.
        /// </summary>
        public void DestroyGameObject(bool shouldScore, bool isRecipe)
        {
            if (gameObject == null)
                return;
            
            GameObject.Destroy(gameObject);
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

        public ProtobufMessage MessageCopy()
        {
            // Returns a newly constructed message, so the caller gets a separate object and not
            // this instance's message.
            return new TilePrimaryPropertyDropIngredientMessage(message);
        }

        public bool UpdateWithMatch(Tile t, MatchedTiles match, float delay)
        {
            return true;
        }

        public void UpdateWithAdjacentMatch(Tile removedTile, float delay)
        {

        }
        
        public bool CanBeRemoved()
        {
            return true;
        }

        public bool CanFall()
        {
            return true;
        }

        public bool CanBeSwapped()
        {
            return true;
        }

        public bool CanMatchWith(Tile t)
        {
            return false;
        }

        public bool AffectedBySpecialTileType(SpecialTileType specialTileType)
        {
            return false;
        }

        public bool AffectedBySpecialSwapType(SpecialSwapType specialSwapType)
        {
            return false;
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
            return false;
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
            return false;
        }

        public bool AffectUnderlyingSlotOnMatch()
        {
            return true;
        }
    }

    /// <summary>
    /// A firework pad stays in place: it cannot be removed, cannot fall and cannot be swapped. It
    /// is controllable and reacts to adjacent matches and to specials. It holds a firework special
    /// tile and a pad state, and its animation, particles and sound follow changes to that state.
    /// </summary>
    public class TilePrimaryPropertyFireworkPad : ITilePrimaryProperty
    {
        /// <summary>
        /// Created in SetupWithMessage as a firework whose target count comes from app constants.
        /// </summary>
        public SpecialTile specialTile;
        public GameObject gameObject;

        /// <summary>
        /// Starts at the enum's default value and is set to Ready once the prefab has loaded.
        /// </summary>
        private FireworkPadState _state;
        /// <summary>
        /// Stays null until the trail effect is first loaded for the Armed state, and
        /// DestroyGameObject resets it to null so the trail is loaded again afterwards.
        /// </summary>
        private ParticleSystem[] _particleSystems;
        private Animator _animator;

        #region helpers
        /// <summary>
        /// The Animator is looked up in the children the first time it is needed and then cached.
        /// While no holder exists, this returns the cached value, or null if nothing was found yet.
        /// </summary>
        private Animator Animator
        {
            get
            {
                if (_animator == null && gameObject != null)
                {
                    _animator = gameObject.GetComponentInChildren<Animator>();
                }

                return _animator;
            }
        }
        #endregion

        #region properties
        public RecipeAmountMessage RecipeAmountMessage
        {
            get
            {
                return null;
            }
        }

        public TilePrimaryPropertyType PropertyType()
        {
            return TilePrimaryPropertyType.FireworkPad;
        }

        public List<ParticleDescriptor> RemovalParticles
        {
            get
            {
                return null;
            }
        }
        #endregion

        #region setup
        /// <summary>
        /// The message is ignored. Each call replaces specialTile with a new firework.
        /// </summary>
        public void SetupWithMessage(ProtobufMessage msg)
        {
            specialTile = new SpecialTileFirework();
            (specialTile as SpecialTileFirework).targetsCount = AppConstants.Instance.FireworkPadRocketsCount;
        }

        /// <summary>
        /// Unlike the other properties, this holder is given a name, so it can be told apart in the
        /// hierarchy.
        /// </summary>
        public void SetupGameObject(Tile parent, ITileProperty previousPrimaryProperty)
        {
            DestroyGameObject(false, false);
            gameObject = new GameObject("TilePrimaryPropertyFireworkPad");
            gameObject.transform.SetParent(parent.tileBehaviour.transform, false);

            string prefabAsset = AppConstants.Instance.TilePrefabs.propertyTiles.data[(int)TilePrimaryPropertyType.FireworkPad];
            // After loading, the callback sets the state to Ready. If the state is already Ready,
            // SetState returns early and no sound or animation plays.
            PrefabLoader.InstantiateOnObject(gameObject, prefabAsset, (loadedObject) =>
            {
                // Once we have a GameObject loaded we destroy the previous.
                if (previousPrimaryProperty != null)
                    previousPrimaryProperty.DestroyGameObject(false, false);
                
                // For now just default to ready.
                SetState(FireworkPadState.Ready);
            });
        }
        #endregion

        /// <summary>
        /// Never scores, whatever the flags say. It also drops the cached particle systems so a
        /// later Armed state loads a fresh trail.
        /// </summary>
        public void DestroyGameObject(bool shouldScore, bool isRecipe)
        {
            if (gameObject == null)
                return;
            
            GameObject.Destroy(gameObject);
            gameObject = null;
            _particleSystems = null;
        }

        public ProtobufMessage MessageCopy()
        {
            return null;
        }

        /// <summary>
        /// Returns false and leaves the pad state unchanged.
        /// </summary>
        public bool UpdateWithMatch(Tile t, MatchedTiles match, float delay)
        {
            return false;
        }

        public void UpdateWithAdjacentMatch(Tile removedTile, float delay)
        {
            // Passes the removed tile on with a null match. Because UpdateWithMatch returns false,
            // the result is ignored here.
            UpdateWithMatch(removedTile, null, delay);
        }

        public bool CanBeRemoved()
        {
            return false;
        }

        public bool CanFall()
        {
            return false;
        }

        public bool CanBeSwapped()
        {
            return false;
        }

        public bool CanMatchWith(Tile t)
        {
            return false;
        }

        public bool AffectedBySpecialTileType(SpecialTileType specialTileType)
        {
            return true;
        }

        public bool AffectedBySpecialSwapType(SpecialSwapType specialSwapType)
        {
            return true;
        }

        public bool Reshufflable()
        {
            return false;
        }

        public bool Controllable()
        {
            return true;
        }

        public bool AffectedByAdjacentMatch(TileSlot slot = null)
        {
            return true;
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

        #region state
        public bool IsArmed()
        {
            return _state == FireworkPadState.Armed;
        }

        public bool IsReady()
        {
            return _state == FireworkPadState.Ready;
        }

        public FireworkPadState GetState()
        {
            return _state;
        }

        /// <summary>
        /// The new state is stored at once, so IsArmed and IsReady reflect it straight away. The
        /// visual refresh is delayed only when a caller is given and delay is above zero. For
        /// example, SetState(Armed, behaviour, 0.5f) makes IsArmed true now, while the sound, Fire
        /// trigger and trail follow 0.5 seconds later. SetState(Armed) with no caller does all of
        /// it at once.
        /// </summary>
        public void SetState(FireworkPadState state, MonoBehaviour caller = null, float delay = 0)
        {
            // Short circuit if there is no change in state.
            if (_state == state)
            {
                return;
            }

            _state = state;

            if (caller != null && delay > 0)
            {
                // The coroutine runs on the caller, so if the caller's object is deactivated or
                // destroyed before the delay ends, the refresh never happens.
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
            TriggerUpdate();
        }

        /// <summary>
        /// Runs on every actual state change, including the one back to Ready, so the activation
        /// sound plays for each of them.
        /// </summary>
        private void TriggerUpdate()
        {
            Singleton<AudioController>.Instance.PlaySFXNoOverlap("sfx_chargeable_activate.wav", 10, 1);
            UpdateAnimationForState();
            UpdateParticleEffectForState();
        }
        #endregion

        /// <summary>
        /// Only Armed changes the animation, by setting the Fire trigger. Every other state leaves
        /// the Animator as it is.
        /// </summary>
        public void UpdateAnimationForState()
        {
            if (Animator == null)
            {
                return;
            }

            if (_state == FireworkPadState.Armed)
            {
                Animator.SetTrigger("Fire");
            }
        }

        /// <summary>
        /// The first time the pad is Armed, the trail prefab is loaded. Later times it is Armed,
        /// the cached systems are replayed. Every other state stops and clears whatever is cached.
        /// </summary>
        private void UpdateParticleEffectForState()
        {
            if (_state == FireworkPadState.Armed)
            {
                if (_particleSystems == null)
                {
                    // Loading is asynchronous. _particleSystems is filled only in the load
                    // callback, so until then a non-Armed update has nothing to stop.
                    LoadParticleEffect("ROCKET_PAD_TRAIL");
                }
                else
                {
                    PlayParticleSystems(_particleSystems);
                }
            }
            else
            {
                StopParticleSystems(_particleSystems);
            }
        }

        /// <summary>
        /// The asset key is turned into a prefab name through the asset registry, and the prefab is
        /// instantiated under the pad's holder.
        /// </summary>
        private void LoadParticleEffect(string assetKey)
        {
            string prefabAsset = AssetRegistry.Instance.GetAssetName(assetKey);
            PrefabLoader.InstantiateOnObject(gameObject, prefabAsset, (loadedObject) =>
            {
                _particleSystems = loadedObject.GetComponentsInChildren<ParticleSystem>();
            });
        }

        /// <summary>
        /// Stop is followed by Clear so that particles already emitted vanish at once instead of
        /// fading out.
        /// </summary>
        private void StopParticleSystems(ParticleSystem[] systems)
        {
            if (systems == null)
            {
                return;
            }

            for (int i = 0; i < systems.Length; ++i)
            {
                var system = systems[i];
                system.Stop();
                system.Clear();
            }
        }

        private void PlayParticleSystems(ParticleSystem[] systems)
        {
            if (systems == null)
            {
                return;
            }

            for (int i = 0; i < systems.Length; ++i)
            {
                var system = systems[i];
                // Emission is turned back on before Play so the systems actually emit when
                // restarted.
                system.enableEmission = true;
                system.Play();
            }
        }
    }

    /// <summary>
    /// A pinata stays in place and advances through stages when matches happen on it or next to it.
    /// Stage 0 never advances through a match. The stage is capped at MAXSTAGE + 1, which
    /// InExplodingStage treats as exploding. Its material name is built from its color and its
    /// stage.
    /// </summary>
    public class TilePrimaryPropertyPinata : ITilePrimaryProperty
    {
        /// <summary>
        /// Stages run from 0 to MAXSTAGE + 1, which is 0 to 4; stage 4 counts as exploding.
        /// </summary>
        public const int MAXSTAGE = 3;
        public const int PIECES_TO_SCATTER = 5;
        
        public TilePrimaryPropertyPinataMessage message;
        public GameObject gameObject;
        /// <summary>
        /// Looked up from the loaded prefab's children the first time it is needed, then cached.
        /// </summary>
        private MeshRenderer _renderer;

        #region helpers
        private MeshRenderer Renderer
        {
            get
            {
                if (_renderer == null && gameObject != null)
                {
                    _renderer = gameObject.GetComponentInChildren<MeshRenderer>();
                }

                return _renderer;
            }
        }
        #endregion
        
        #region properties
        public RecipeAmountMessage RecipeAmountMessage
        {
            get
            {
                return null;
            }
        }

        public TilePrimaryPropertyType PropertyType()
        {
            return TilePrimaryPropertyType.Pinata;
        }

        public List<ParticleDescriptor> RemovalParticles
        {
            get
            {
                return null;
            }
        }
        #endregion

        #region setup
        public void SetupWithMessage(ProtobufMessage msg)
        {
            // Builds its own message from the incoming one, as the drop ingredient does.
            message = new TilePrimaryPropertyPinataMessage((msg as TilePrimaryPropertyPinataMessage));
        }

        public void SetupGameObject(Tile parent, ITileProperty previousPrimaryProperty)
        {
            DestroyGameObject(false, false);
            gameObject = new GameObject();
            gameObject.transform.SetParent(parent.tileBehaviour.transform, false);

            string prefabAsset = AppConstants.Instance.TilePrefabs.propertyTiles.data[(int)TilePrimaryPropertyType.Pinata];
            PrefabLoader.InstantiateOnObject(gameObject, prefabAsset, (loadedObject) =>
            {
                // Once we have a GameObject loaded we destroy the previous.
                if (previousPrimaryProperty != null)
                    previousPrimaryProperty.DestroyGameObject(false, false);
                // The material is applied only after the prefab has loaded, because Renderer is
                // null until the mesh exists.
                UpdateMaterialForCount();
            });
        }
        #endregion

        public void DestroyGameObject(bool shouldScore, bool isRecipe)
        {
            if (gameObject == null)
                return;
            
            GameObject.Destroy(gameObject);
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

        public ProtobufMessage MessageCopy()
        {
            return new TilePrimaryPropertyPinataMessage(message);
        }

        /// <summary>
        /// At stage 0 this returns false and changes nothing. A tile-remover bonus jumps the stage
        /// to MAXSTAGE, and the following EvolveStage pushes it to the exploding stage. For
        /// example, stage 1 with a normal match becomes 2, while stage 1 hit by a tile remover
        /// becomes 3 and then 4.
        /// </summary>
        public bool UpdateWithMatch(Tile t, MatchedTiles match, float delay)
        {
            // Don't update a non-manipulated pinata
            if (message.stage == 0)
            {
                return false;
            }

            if (match != null && 
                   match.activatingSpecial != null && 
                   match.activatingSpecial.bonusType == BonusType.BonusTypeTileRemover)
            {
                message.stage = MAXSTAGE;
            }

            // The coroutine for a delayed refresh runs on the given tile's behaviour, so t must
            // not be null.
            EvolveStage(t.tileBehaviour, delay);
            
            return true;
        }

        public void UpdateWithAdjacentMatch(Tile removedTile, float delay)
        {
            // The tile passed in supplies the coroutine host, and the null match means a
            // tile-remover jump can never happen through this path.
            UpdateWithMatch(removedTile, null, delay);
        }
        
        public bool CanBeRemoved()
        {
            return false;
        }

        public bool CanFall()
        {
            return false;
        }

        public bool CanBeSwapped()
        {
            return false;
        }

        public bool CanMatchWith(Tile t)
        {
            return false;
        }

        public bool AffectedBySpecialTileType(SpecialTileType specialTileType)
        {
            // TypeDestroyer is the one special tile type that does not affect a pinata.
            return (specialTileType != SpecialTileType.TypeDestroyer);
        }

        public bool AffectedBySpecialSwapType(SpecialSwapType specialSwapType)
        {
            // Any swap that involves a type destroyer leaves the pinata alone, and every other
            // swap, TwoCrossBlasters included, affects it.
            switch(specialSwapType)
            {
                case SpecialSwapType.LineBlasterPlusTypeDestroyer:
                case SpecialSwapType.CrossBlasterPlusTypeDestroyer:
                case SpecialSwapType.TypeDestroyer:
                    return false;
                case SpecialSwapType.TwoCrossBlasters:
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
            return true;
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

        /// <summary>
        /// Used for editor cycling: the stage goes up by one and wraps from the exploding stage
        /// back to 1. Starting from 3, it goes to 4, sees that 4 is exploding, and resets to 1, so
        /// editing cycles through 1, 2 and 3. Only the material changes; no particles or sound
        /// play.
        /// </summary>
        public void CycleThroughInEditor()
        {
            message.stage = message.stage + 1;
            if (InExplodingStage())
            {
                message.stage = 1;
            }

            UpdateMaterialForCount();
        }

        public void EvolveStage(MonoBehaviour caller = null, float delay = 0)
        {
            // Clamped, so a pinata already at stage 4 stays at 4. The stage changes at once even
            // when the visual refresh is delayed.
            message.stage = Math.Min(message.stage + 1, MAXSTAGE + 1);
            
            if (caller != null && delay > 0)
            {
                // As with the firework pad, the delayed refresh is lost if the caller stops
                // running before the delay ends.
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
            TriggerUpdate();
        }

        private void TriggerUpdate()
        {
            // The material is updated first so the new stage's look is already on the mesh when
            // the fill effect starts.
            UpdateMaterialForCount();
            PlayParticleForUpdate();
        }

        public bool InExplodingStage()
        {
            return (message.stage >= (MAXSTAGE + 1));
        }

        /// <summary>
        /// Does nothing until the prefab's renderer exists; the setup callback applies the material
        /// again once it does.
        /// </summary>
        public void UpdateMaterialForCount()
        {
            if (Renderer == null)
            {
                return;
            }

            int colorIndex = (int)message.color;
            // For color index 2 at stage 3 this gives "pinata_2_3_material". At the exploding
            // stage the stage number in the name is 4.
            string materialAsset = "pinata_" + colorIndex + "_" + message.stage + "_material";
            MaterialLoader.LoadMaterialOnObjectWithRenderer(gameObject, materialAsset, Renderer, null);
        }

        /// <summary>
        /// In the exploding stage no fill effect and no sound play. Otherwise the fill effect for
        /// the color is found through the asset registry.
        /// </summary>
        public void PlayParticleForUpdate()
        {
            if (InExplodingStage())
            {
                return;
            }

            string prefabName = AssetRegistry.Instance.GetAssetName(string.Format("PINATA_{0}_FILL", (int)message.color));
            PrefabLoader.InstantiateOnObject(gameObject, prefabName, (loadedObject) =>
            {
                OneShotParticle oneShotParticle = loadedObject.GetComponent<OneShotParticle>();
                if (oneShotParticle != null)
                {
                    // The loaded one-shot particle is set up to return to a pool under its prefab
                    // name rather than being destroyed when done.
                    oneShotParticle.shouldPool = true;
                    oneShotParticle.limit = 10;
                    oneShotParticle.prefabName = prefabName;
                }
            });

            Singleton<AudioController>.Instance.PlaySFXNoOverlap("sfx_pinata_fill.wav", 10, 1);
        }

        /// <summary>
        /// Gives the material name for the pinata's pieces from its color; for example, color index
        /// 2 gives "type2_material".
        /// </summary>
        public string PieceMaterial()
        {
            return "type" + (int)message.color + "_material";
        }
    }
}
