/*
 * Implements the spreadable obstacle, a fixed tile that cannot fall, be swapped or match, and that
 * breaks on any direct or adjacent match with no hit count. UpdateWithMatch sets the broken flag
 * that CanBeRemoved reports. DestroyGameObject then scores the removal and plays the hit sound.
 * CanSpreadFromTo decides whether the spreadable may extend into a neighbouring slot. The visuals
 * use one fixed material, applied once the property prefab has loaded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Belsavel.Core;
using Belsavel.Core.Protobuf;
using Belsavel.UI;
using Belsavel.Puzzle;
using Belsavel.Audio;

namespace Belsavel.Game
{

public class TilePrimaryPropertySpreadable : ITilePrimaryProperty
{
    /// <summary>
    /// Single material name; unlike the splitter there is no per-size variant.
    /// </summary>
    public const string SPREADABLE_MATERIAL = "spreadable_material";

    /// <summary>
    /// Unlike the splitter, this always passes the message's recipe amount through.
    /// </summary>
    public RecipeAmountMessage RecipeAmountMessage
    {
        get
        {
            return message.RecipeAmountMessage;
        }
    }

    public TilePrimaryPropertySpreadableMessage message;
    public GameObject gameObject;
    /// <summary>
    /// Set by any match and never cleared, so once broken the tile stays removable.
    /// </summary>
    bool _broken = false;
    MeshRenderer _renderer;
    List<ParticleDescriptor> _removalParticles;

    /// <summary>
    /// Looked up lazily among the holder's children and cached; it stays null until the prefab has
    /// loaded.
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
        return "spreadable_texture.png";
    }

    // -- Callbacks From ITileProperty

    public TilePrimaryPropertyType PropertyType()
    {
        return TilePrimaryPropertyType.Spreadable;
    }

    public List<ParticleDescriptor> RemovalParticles
    {
        get
        {
            if (_removalParticles == null)
            {
                _removalParticles = new List<ParticleDescriptor>();
                // A single damage effect with no special type, created on first read and cached.
                _removalParticles.Add(new ParticleDescriptor("spreadable_particle_damage", SpecialTileType.None));
            }
            return _removalParticles;
        }
    }

    public void SetupWithMessage(ProtobufMessage msg)
    {
        message = new TilePrimaryPropertySpreadableMessage((TilePrimaryPropertySpreadableMessage)msg);
    }

    /// <summary>
    /// Creates the holder first, then removes the previous property's visuals only in the load
    /// callback, so the old look stays until the new prefab is there. The fixed material is applied
    /// last.
    /// </summary>
    public void SetupGameObject(Tile parent, ITileProperty previousPrimaryProperty)
    {
        DestroyGameObject(false, false);

        gameObject = new GameObject();
        gameObject.transform.SetParent(parent.tileBehaviour.transform, false);

        var map = AppConstants.Instance.TilePrefabs;
        string path = map.propertyTiles.data[(int)TilePrimaryPropertyType.Spreadable];

        PrefabLoader.InstantiateOnObject(gameObject, path, delegate(GameObject loadedObject)
            {
                if (previousPrimaryProperty != null)
                {
                    previousPrimaryProperty.DestroyGameObject(false, false);
                }
                UpdateMaterial();
            });
    }

    /// <summary>
    /// There is no hit-point gate here: any scored destroy counts, as RecipeProperty inside a
    /// recipe or PropertyRemoval otherwise, and plays the hit sound.
    /// </summary>
    public void DestroyGameObject(bool shouldScore, bool isRecipe)
    {
        if (gameObject == null)
        {
            return;
        }

        UnityEngine.Object.Destroy(gameObject);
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

            AudioController.Instance.PlaySFXNoOverlap("sfx_spreadable_hit.wav", 10, 1f);
        }
    }

    public ProtobufMessage MessageCopy()
    {
        return new TilePrimaryPropertySpreadableMessage(message);
    }

    /// <summary>
    /// Ignores the match data and the delay; any hit breaks the tile.
    /// </summary>
    public bool UpdateWithMatch(Tile t, MatchedTiles match, float delay)
    {
        _broken = true;
        return true;
    }

    /// <summary>
    /// An adjacent match breaks it exactly as a direct one does.
    /// </summary>
    public void UpdateWithAdjacentMatch(Tile removedTile, float delay)
    {
        ((ITileProperty)this).UpdateWithMatch(removedTile, null, delay);
    }

    public bool CanBeRemoved()
    {
        return _broken;
    }

    /// <summary>
    /// Stays in its slot; it neither falls nor can be swapped.
    /// </summary>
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

    /// <summary>
    /// The target must hold a tile, accept spreadables and not be separated from the source by a
    /// wall. The checks run in that order, and the first one that fails returns false. The source
    /// slot is used only for the wall test.
    /// </summary>
    public bool CanSpreadFromTo(TileSlot fromSlot, TileSlot toSlot)
    {
        if (!toSlot.HasTile())
        {
            return false;
        }

        if (!toSlot.CanBeTargetedBySpreadable())
        {
            return false;
        }

        if (TileSlot.HasWallBetweenAdjacentSlots(fromSlot, toSlot))
        {
            return false;
        }
        return true;
    }

    public bool AffectUnderlyingSlotOnMatch()
    {
        return true;
    }

    /// <summary>
    /// Skipped while the prefab's renderer is not available; the material loads without a
    /// completion callback, and the renderer is not hidden.
    /// </summary>
    public void UpdateMaterial()
    {
        if (Renderer == null)
        {
            return;
        }
        MaterialLoader.LoadMaterialOnObjectWithRenderer(gameObject, SPREADABLE_MATERIAL, Renderer, null);
    }
}

}
