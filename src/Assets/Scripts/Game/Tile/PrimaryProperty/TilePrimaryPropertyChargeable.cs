/*
 * Models a chargeable piece whose charge, kept in its message, runs from -1 (disabled) through 0
 * up to maxCharge. Matches on or next to the piece raise the charge, with an optional delayed
 * update that runs as a coroutine on the tile's MonoBehaviour. Each rise plays a sound and
 * refreshes the material and the particle effect. SetupWithMessage must run before anything else,
 * because every other method reads the message, and the piece can be removed only after
 * DisableCharge has set the charge to -1.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Belsavel.Audio;

namespace Belsavel.Game
{
    public class TilePrimaryPropertyChargeable : ITilePrimaryProperty
    {
        /// <summary>
        /// Upper bound for the charge. UpdateMaterialForCharge has materials only for -1, 0 and 1,
        /// so any higher charge would leave the material unchanged.
        /// </summary>
        public int maxCharge = 1;
        public TilePrimaryPropertyChargeableMessage message;
        public GameObject gameObject;

        private MeshRenderer _renderer;

        /// <summary>
        /// Cached lookup. Unity's overloaded == treats a destroyed renderer as null, so the cache
        /// is refilled after the object is rebuilt.
        /// </summary>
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
   
        public static string IngredientImage()
        {
            return "chargeable0_ui.png";
        }

        public RecipeAmountMessage RecipeAmountMessage
        {
            get
            {
                return message.RecipeAmountMessage;
            }
        }

        public TilePrimaryPropertyType PropertyType()
        {
            return TilePrimaryPropertyType.Chargeable;
        }

        private List<ParticleDescriptor> _removalParticles;

        /// <summary>
        /// Created once, on first read, with a single descriptor for the "CHARGEABLE_POP" asset.
        /// </summary>
        public List<ParticleDescriptor> RemovalParticles
        {
            get {
                if (_removalParticles == null)
                {
                    _removalParticles = new List<ParticleDescriptor>();
                    _removalParticles.Add(new ParticleDescriptor(Core.AssetRegistry.Instance.GetAssetName("CHARGEABLE_POP"), SpecialTileType.None));
                }

                return _removalParticles;
            }
        }

        public void SetupWithMessage(Core.Protobuf.ProtobufMessage msg)
        {
            message = new TilePrimaryPropertyChargeableMessage((TilePrimaryPropertyChargeableMessage)msg);
        }

        /// <summary>
        /// Builds the container the same way as the other primary properties. Once the prefab
        /// loads, the previous property's object is removed, and the material is applied to match
        /// the stored charge, along with the ON particle when the charge is 1.
        /// </summary>
        public void SetupGameObject(Tile parent, ITileProperty previousPrimaryProperty)
        {
            DestroyGameObject(false, false);

            gameObject = new GameObject();
            gameObject.transform.SetParent(parent.tileBehaviour.transform, false);

            TileToPrefabMapMessage tilePrefabs = Singleton<AppConstants>.Instance.TilePrefabs;
            string chargeableName = tilePrefabs.propertyTiles.data[(int)TilePrimaryPropertyType.Chargeable];
            Core.PrefabLoader.InstantiateOnObject(gameObject, chargeableName, loadedObject =>
            {
                if (previousPrimaryProperty != null)
                    previousPrimaryProperty.DestroyGameObject(false, false);
                UpdateMaterialForCharge();
                PlayParticleEffectForCharge();
            });
        }

        /// <summary>
        /// No object means no score. Otherwise recipe removals score as recipe properties and all
        /// other removals as property removals.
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
                    ScoreCalculator.TriggerScoreUpdatedForType(ScoreCalculator.ScoreType.RecipeProperty);
                else
                    ScoreCalculator.TriggerScoreUpdatedForType(ScoreCalculator.ScoreType.PropertyRemoval);
            }
        }

        public Core.Protobuf.ProtobufMessage MessageCopy()
        {
            return new TilePrimaryPropertyChargeableMessage(message);
        }

        /// <summary>
        /// Returns false once the piece is full, so the match changes nothing. For example, at
        /// charge 0 the match raises the charge to 1 and returns true, and the next match finds 1
        /// == maxCharge and returns false. The tile t must not be null, because its tileBehaviour
        /// hosts the delayed update.
        /// </summary>
        public bool UpdateWithMatch(Tile t, MatchedTiles match, float delay)
        {
            if (message.charge == maxCharge)
                return false;

            IncrementCharge(t.tileBehaviour, delay);

            return true;
        }

        /// <summary>
        /// Adjacent matches charge the piece the same way as direct matches.
        /// </summary>
        public void UpdateWithAdjacentMatch(Tile removedTile, float delay)
        {
            UpdateWithMatch(removedTile, null, delay);
        }

        /// <summary>
        /// Only a disabled piece, with charge -1, can be removed.
        /// </summary>
        public bool CanBeRemoved()
        {
            return message.charge < 0;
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
        /// A disabled piece, with a negative charge, stays disabled, and the charge is clamped at
        /// maxCharge. With a caller and a positive delay, the visual update runs as a coroutine on
        /// the caller after that many seconds; otherwise it runs at once. The charge itself changes
        /// immediately either way.
        /// </summary>
        public void IncrementCharge(MonoBehaviour caller = null, float delay = 0)
        {
            if (message.charge < 0)
                return;

            message.charge++;

            if (message.charge > maxCharge)
                message.charge = maxCharge;

            if (caller != null && delay > 0)
                caller.StartCoroutine(TriggerUpdateAfterDelay(delay));
            else
                TriggerUpdate();
        }

        IEnumerator TriggerUpdateAfterDelay(float delay)
        {
            yield return new WaitForSeconds(delay);
            TriggerUpdate();
        }

        /// <summary>
        /// Plays the activation sound through the no-overlap call, then brings the material and the
        /// particle effect in line with the current charge.
        /// </summary>
        void TriggerUpdate()
        {
            // handle update of charge state here
            AudioController.Instance.PlaySFXNoOverlap("sfx_chargeable_activate.wav", 10);
            UpdateMaterialForCharge();
            PlayParticleEffectForCharge();
        }


        /// <summary>
        /// Does nothing at a charge of 0 or below, so it never lowers a piece into the disabled -1
        /// state. No sound or particle accompanies the drop.
        /// </summary>
        public void DecrementCharge()
        {
            if (message.charge <= 0)
                return;

            message.charge--;

            if (message.charge < 0)
                message.charge = 0;

            UpdateMaterialForCharge();
        }

        /// <summary>
        /// Sets the charge to 0 from any value, which also re-enables a disabled piece.
        /// </summary>
        public void ResetCharge()
        {
            message.charge = 0;
            UpdateMaterialForCharge();
            PlayParticleEffectForCharge();
        }

        /// <summary>
        /// Marks the piece as disabled with -1, which makes CanBeRemoved true and makes
        /// IncrementCharge and DecrementCharge ignore the piece.
        /// </summary>
        public void DisableCharge()
        {
            message.charge = -1;
            UpdateMaterialForCharge();
            PlayParticleEffectForCharge();
        }

        public bool FullyCharged()
        {
            return message.charge >= maxCharge;
        }

        /// <summary>
        /// Returns without effect while the message or the renderer is missing, for example before
        /// the prefab has loaded. The disabled and empty states share the chargeable0 material, and
        /// only a charge of 1 switches to chargeable1.
        /// </summary>
        public void UpdateMaterialForCharge()
        {
            if (message == null)
            {
                return;
            }

            if (Renderer == null)
            {
                return;
            }
            
            switch (message.charge)
            {
                case -1:
                    Core.MaterialLoader.LoadMaterialOnObjectWithRenderer(gameObject, "chargeable0_material", Renderer);
                    break;
                case 0:
                    Core.MaterialLoader.LoadMaterialOnObjectWithRenderer(gameObject, "chargeable0_material", Renderer);
                    break;

                case 1:
                    Core.MaterialLoader.LoadMaterialOnObjectWithRenderer(gameObject, "chargeable1_material", Renderer);
                    break;
            }
        }

        /// <summary>
        /// Spawns the ON effect only when the charge is exactly 1; every other charge spawns
        /// nothing.
        /// </summary>
        private void PlayParticleEffectForCharge()
        {
            if (message.charge == 1)
            {
                LoadParticleEffect("CHARGEABLE_ON");
            }
        }

        /// <summary>
        /// Resolves the registry key to a prefab name and instantiates that prefab under the piece.
        /// If the prefab has a OneShotParticle, it is marked for pooling, given a limit of 20 and
        /// told the prefab name.
        /// </summary>
        void LoadParticleEffect(string assetKey)
        {
            string prefabName = Core.AssetRegistry.Instance.GetAssetName(assetKey);
            Core.PrefabLoader.InstantiateOnObject(gameObject, prefabName, loadedObject =>
            {
                var oneShotParticle = loadedObject.GetComponent<Core.OneShotParticle>();
                if (oneShotParticle != null)
                {
                    oneShotParticle.shouldPool = true;
                    oneShotParticle.limit = 20;
                    oneShotParticle.prefabName = prefabName;
                }
            });
        }
    };
}
