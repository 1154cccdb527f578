/*
 * Tracks a spreadable-plus tile's layer count in its message and shows it through a child
 * GameObject. SetupWithMessage must run before the other members, since nearly all of them read
 * the message. SetupGameObject then builds the child object, loads its prefab asynchronously and
 * applies the material for the current layer. Each match or adjacent match removes one layer
 * through DecrementLayer, which changes the count at once but may delay the material swap, damage
 * particle and hit sound by a coroutine started on a caller. The tile cannot fall, swap, match or
 * be reshuffled, and it becomes removable only once its layer reaches zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Belsavel.Core;
using Belsavel.Core.Protobuf;
using Belsavel.Audio;

namespace Belsavel.Game
{
public class TilePrimaryPropertySpreadablePlus : ITilePrimaryProperty
{
    /// <summary>
    /// Holds the layer value; it stays null until SetupWithMessage runs, and any member that reads
    /// it throws before then.
    /// </summary>
    public TilePrimaryPropertySpreadablePlusMessage message;
    /// <summary>
    /// Created by SetupGameObject and set back to null by DestroyGameObject, so a null value means
    /// no visual currently exists.
    /// </summary>
    public GameObject gameObject;
    public TilePrimaryPropertySpreadablePlus() : base()    {
    }

    public const string SPREADABLE_LAYER1 = "spreadable_plus1_material";
    public const string SPREADABLE_LAYER2 = "spreadable_plus2_material";
    MeshRenderer _renderer;
    /// <summary>
    /// The child search runs again on each get while the result is null, so the renderer is found
    /// once the loaded prefab's MeshRenderer sits under gameObject.
    /// </summary>
    MeshRenderer Renderer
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
        return "spreadable_plus2_texture.png";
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
        return TilePrimaryPropertyType.SpreadablePlus;
    }

    public int SpreadablePlusCurrentLayer()
    {
        return message.layer;
    }

    List<ParticleDescriptor> _removalParticles;
    /// <summary>
    /// Built on first access and then cached, so every caller shares the same one-entry list.
    /// </summary>
    public List<ParticleDescriptor> RemovalParticles
    {
        get
        {
            if (_removalParticles == null)
            {
                _removalParticles = new List<ParticleDescriptor>();
                _removalParticles.Add(new ParticleDescriptor("spreadable_plus_particle_damage", SpecialTileType.None));
            }
            return _removalParticles;
        }
    }

    string _damageParticleName;
    /// <summary>
    /// The registry lookup is cached after the first non-null result; a null result makes the next
    /// access look it up again.
    /// </summary>
    string _DamageParticleName
    {
        get
        {
            if (_damageParticleName == null)
            {
                _damageParticleName = AssetRegistry.Instance.GetAssetName("SPREADABLE_PLUS_POP");
            }

            return _damageParticleName;
        }
    }

    public void SetupWithMessage(ProtobufMessage msg)
    {
        // The cast throws InvalidCastException if msg is some other message type.
        message = new TilePrimaryPropertySpreadablePlusMessage((TilePrimaryPropertySpreadablePlusMessage)msg);
    }
    public void SetupGameObject(Tile parent, ITileProperty previousPrimaryProperty)
    {
        // Clears any earlier visual without scoring or sound, so calling setup twice does not
        // leave an orphaned object.
        DestroyGameObject(false, false);
        gameObject = new GameObject();
        gameObject.transform.SetParent(parent.tileBehaviour.transform, false);
            
        TileToPrefabMapMessage map = Singleton<AppConstants>.Instance.TilePrefabs;
        // The prefab name comes from a fixed entry of the app's property-tile prefab list.
        string name = map.propertyTiles.data[13];
        PrefabLoader.InstantiateOnObject(gameObject, name, delegate(GameObject loadedObject) {
            // The previous property's visual is removed inside the load callback, after the new
            // prefab exists, instead of before the load starts.
            if(previousPrimaryProperty != null)
            {
                previousPrimaryProperty.DestroyGameObject(false, false);
            }
            // The material is applied here because Renderer can only be found once the loaded
            // prefab is a child of gameObject.
            UpdateMaterial();
        });
    }

    public void DestroyGameObject(bool shouldScore, bool isRecipe)
    {
        // Returning early when no visual exists means scoring and the hit sound happen at most
        // once per created object.
        if(gameObject == null) return;
            
        GameObject.Destroy(gameObject);
        gameObject = null;

        // isRecipe only picks which score type is raised; the hit sound plays in both scoring
        // cases and never when shouldScore is false.
        if(shouldScore)
        {
            if(isRecipe)
            {
                ScoreCalculator.TriggerScoreUpdatedForType(ScoreCalculator.ScoreType.RecipeProperty);

            }
            else
            {
                ScoreCalculator.TriggerScoreUpdatedForType(ScoreCalculator.ScoreType.PropertyRemoval);

            }
            Singleton<AudioController>.Instance.PlaySFXNoOverlap( "sfx_spreadable_hit.wav", AudioPriorityRank.AudioPriorityRank10, 1.0f );
        }
    }

    public ProtobufMessage MessageCopy()
    {
        return new TilePrimaryPropertySpreadablePlusMessage(message);
    }

    public bool UpdateWithMatch(Tile t, MatchedTiles match, float delay)
    {
        // A tile with no layers left ignores the match and reports it as unused.
        if(message.layer == 0) return false;

        if(match != null && match.activatingSpecial != null && match.activatingSpecial.bonusType == BonusType.BonusTypeTileRemover)
        {
            // A tile-remover bonus forces the layer to 1 so the decrement below clears it in one
            // hit, for example 2 becomes 1 and then 0.
            message.layer = 1;
        }

        DecrementLayer(t.tileBehaviour, delay);
        return true;
    }

    public void UpdateWithAdjacentMatch(Tile removedTile, float delay)
    {
        // Adjacent matches pass no match, so the tile-remover rule is skipped and exactly one
        // layer is removed.
        UpdateWithMatch(removedTile, null, delay);
    }

    public bool CanBeRemoved()
    {
        if(message.layer == 0) return true;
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
        // Every special tile type except TypeDestroyer affects this tile; the swap-type check
        // below follows the same rule.
        return specialTileType != SpecialTileType.TypeDestroyer;
    }

    public bool AffectedBySpecialSwapType(SpecialSwapType specialSwapType)
    {
        return specialSwapType != SpecialSwapType.TypeDestroyer;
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

    public bool CanSpreadFromTo(TileSlot fromSlot, TileSlot toSlot)
    {
        // Spreading needs a tile in the target slot, a slot that accepts spreadables, and no wall
        // between the two slots; toSlot must not be null.
        if(!toSlot.HasTile()) return false;
        if(!toSlot.CanBeTargetedBySpreadable()) return false;
        if(TileSlot.HasWallBetweenAdjacentSlots(fromSlot, toSlot)) return false;
        return true;
    }

    public bool AffectUnderlyingSlotOnMatch()
    {
        return true;
    }

    public void IncrementLayer()
    {
        // The layer cycles through 1 and 2: a value of 2 becomes 3 and wraps to 1, and a value of
        // 0 becomes 1.
        message.layer += 1; //move to next layer

        // wrap around past the last layer
        if (message.layer > 2)
        {
            message.layer = 1;
        }
        UpdateMaterial();
    }

    public void DecrementLayer(MonoBehaviour caller = null, float delay = 0.0f)
    {
        // There is no zero check here; UpdateWithMatch guards against it, so direct callers must
        // not decrement at layer 0.
        message.layer -= 1;
        // Only hits that leave layers behind raise a PropertyDamage score; the hit that reaches
        // zero raises none here.
        if (message.layer > 0)
        {
            ScoreCalculator.TriggerScoreUpdatedForType(ScoreCalculator.ScoreType.PropertyDamage);
        }

        // This class is not a MonoBehaviour, so a delayed update needs a caller to run the
        // coroutine; the layer itself has already changed.
        if (caller != null && delay > 0.0f)
        {
            caller.StartCoroutine(TriggerUpdateAfterDelay(delay));
            return;
        }

        TriggerUpdate();
    }

    IEnumerator TriggerUpdateAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        TriggerUpdate();
    }

    /// <summary>
    /// Refreshes the material for the new layer, spawns the pooled damage particle on the tile's
    /// visual and plays the hit sound.
    /// </summary>
    void TriggerUpdate()
    {
        UpdateMaterial();
        // The name is copied into a local so the load callback records the same prefab name it was
        // loaded with.
        string prefabName = _DamageParticleName;
        PrefabLoader.InstantiateOnObject(gameObject, prefabName, delegate(GameObject loadedObject)
        {
            OneShotParticle particle = loadedObject.GetComponent<OneShotParticle>();
            if (particle != null)
            {
                // The spawned particle is marked for pooling under its prefab name, with a limit
                // of 10.
                particle.shouldPool = true;
                particle.limit = 10;
                particle.prefabName = prefabName;
            }
        });

        Singleton<AudioController>.Instance.PlaySFXNoOverlap("sfx_spreadable_plus_hit.wav", AudioPriorityRank.AudioPriorityRank10, 1.0f );
    }

    public void UpdateMaterial()
    {
        // Does nothing until the prefab has loaded; a layer other than 1 or 2, such as 0, leaves
        // the current material as it is.
        if(Renderer == null) return;
        if(message.layer == 1)
        {
            MaterialLoader.LoadMaterialOnObjectWithRenderer(gameObject, SPREADABLE_LAYER1, Renderer);
        } 
        else if(message.layer == 2)
        {
            MaterialLoader.LoadMaterialOnObjectWithRenderer(gameObject, SPREADABLE_LAYER2, Renderer);
        }
    }
}
}
