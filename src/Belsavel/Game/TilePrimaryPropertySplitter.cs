/*
 * Implements the splitter obstacle, a tile whose size is held in message.hitpoints and which
 * counts how many pieces its removal yields. CycleThroughInEditor keeps that size between 1 and
 * MAXHITPOINTS, and the size drives the material name and PotentialPieces. UpdateWithMatch and
 * UpdateWithAdjacentMatch only flag the tile as splitting, unless a tile-remover bonus clears it
 * outright. IsSplitting exposes that flag, and MarkForRemoval swaps it for removal, after which
 * CanBeRemoved returns true. DestroyGameObject scores and plays the collect sound only when one
 * hit point remains.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Belsavel.Core;
using Belsavel.Core.Protobuf;
using Belsavel.Puzzle;
using Belsavel.UI;
using Belsavel.Audio;

namespace Belsavel.Game
{

public class TilePrimaryPropertySplitter : ITilePrimaryProperty
{
    /// <summary>
    /// Largest size: the editor cycle wraps back to it, and PotentialChildrenForSize gives it
    /// NUMCHILDREN squared pieces.
    /// </summary>
    public const int MAXHITPOINTS = 3;
    /// <summary>
    /// Pieces per split. PotentialChildrenForSize also uses this value as the size for its middle
    /// case, so changing it shifts which hitpoints value that case matches.
    /// </summary>
    public const int NUMCHILDREN = 2;

    /// <summary>
    /// Set by a normal hit; cleared by MarkForRemoval or by a tile-remover hit.
    /// </summary>
    bool _splitting = false;
    /// <summary>
    /// The only input to CanBeRemoved; set by MarkForRemoval or by a tile-remover hit.
    /// </summary>
    bool _removed = false;

    // How many splitter pieces were collected from this removal.
    public int collectionAmount = 0;

    public RecipeAmountMessage RecipeAmountMessage
    {
        get
        {
            // Only a splitter on its last hit point counts toward a recipe; larger sizes return
            // null.
            return message.hitpoints == 1 ? message.RecipeAmountMessage : null;
        }
    }

    public TilePrimaryPropertySplitterMessage message;
    public GameObject gameObject;
    MeshRenderer _renderer;
    List<ParticleDescriptor> _removalParticles;

    /// <summary>
    /// Looked up lazily among the holder's children and cached. It stays null until the prefab has
    /// loaded under the holder, so a later read tries the lookup again.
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
        return "splitter_1_texture.png";
    }

    // -- Callbacks From ITileProperty

    public TilePrimaryPropertyType PropertyType()
    {
        return TilePrimaryPropertyType.Splitter;
    }

    public List<ParticleDescriptor> RemovalParticles
    {
        get
        {
            if (_removalParticles == null)
            {
                _removalParticles = new List<ParticleDescriptor>();
                // A single pop effect with no special type, created on first read and cached.
                _removalParticles.Add(new ParticleDescriptor(AssetRegistry.Instance.GetAssetName("SPLITTER_POP"), SpecialTileType.None));
            }
            return _removalParticles;
        }
    }

    public void SetupWithMessage(ProtobufMessage msg)
    {
        message = new TilePrimaryPropertySplitterMessage((TilePrimaryPropertySplitterMessage)msg);
    }

    /// <summary>
    /// The prefab path comes from the propertyTiles map, indexed by the Splitter property type
    /// through the indexer rather than TryGetValue. After the load it removes the previous
    /// property's visuals and loads the material for the current size, keeping it hidden until that
    /// material is ready.
    /// </summary>
    public void SetupGameObject(Tile parent, ITileProperty previousPrimaryProperty)
    {
        DestroyGameObject(false, false);

        gameObject = new GameObject();
        gameObject.transform.SetParent(parent.tileBehaviour.transform, false);

        var map = AppConstants.Instance.TilePrefabs;
        string path = map.propertyTiles.data[(int)TilePrimaryPropertyType.Splitter];

        PrefabLoader.InstantiateOnObject(gameObject, path, delegate(GameObject loadedObject)
            {
                if (previousPrimaryProperty != null)
                {
                    previousPrimaryProperty.DestroyGameObject(false, false);
                }
                UpdateMaterialForHitpoint(true);
            });
    }

    /// <summary>
    /// Scoring happens only when hitpoints is 1, so destroying a larger splitter, such as one of
    /// size 3, is silent and unscored.
    /// </summary>
    public void DestroyGameObject(bool shouldScore, bool isRecipe)
    {
        if (gameObject == null)
        {
            return;
        }

        UnityEngine.Object.Destroy(gameObject);
        gameObject = null;

        if (shouldScore && message.hitpoints == 1)
        {
            if (isRecipe)
            {
                ScoreCalculator.TriggerScoreUpdatedForType(ScoreCalculator.ScoreType.RecipeProperty);
            }
            else
            {
                ScoreCalculator.TriggerScoreUpdatedForType(ScoreCalculator.ScoreType.PropertyRemoval);
            }

            AudioController.Instance.PlaySFXNoOverlap("sfx_splitter_collect.wav", 10, 1f);
        }
    }

    public ProtobufMessage MessageCopy()
    {
        return new TilePrimaryPropertySplitterMessage(message);
    }

    /// <summary>
    /// A splitter already at zero hit points ignores the hit and returns false. Otherwise it is
    /// flagged as splitting; hitpoints is not changed here. A match activated by a tile-remover
    /// bonus instead collects every potential piece at once. For size 3 that sets collectionAmount
    /// to 4, forces hitpoints to 1 so that DestroyGameObject scores it, and marks the tile removed.
    /// </summary>
    public bool UpdateWithMatch(Tile t, MatchedTiles match, float delay)
    {
        if (message.hitpoints == 0)
        {
            return false;
        }

        _splitting = true;

        if (match != null && match.activatingSpecial != null && match.activatingSpecial.bonusType == BonusType.BonusTypeTileRemover)
        {
            collectionAmount = PotentialPieces;
            message.hitpoints = 1;
            _removed = true;
            _splitting = false;
        }
        return true;
    }

    /// <summary>
    /// An adjacent match counts as a hit with no match data, so the tile-remover shortcut never
    /// applies on this path.
    /// </summary>
    public void UpdateWithAdjacentMatch(Tile removedTile, float delay)
    {
        ((ITileProperty)this).UpdateWithMatch(removedTile, null, delay);
    }

    /// <summary>
    /// True only after MarkForRemoval or a tile-remover hit.
    /// </summary>
    public bool CanBeRemoved()
    {
        return _removed;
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
    /// Every special tile affects it except the type destroyer; the swap check below makes the same
    /// exclusion.
    /// </summary>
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

    /// <summary>
    /// Reported as a preferred firework target.
    /// </summary>
    public bool PrioritizedByFirework()
    {
        return true;
    }

    public bool IsSplitting()
    {
        return _splitting;
    }

    /// <summary>
    /// Ends the splitting state and lets CanBeRemoved succeed.
    /// </summary>
    public void MarkForRemoval()
    {
        _splitting = false;
        _removed = true;
    }

    public bool AffectUnderlyingSlotOnMatch()
    {
        return true;
    }

    /// <summary>
    /// Steps the size down and wraps from 1 back to MAXHITPOINTS, so 3 goes to 2, then 1, then 3.
    /// The material reloads without hiding the renderer.
    /// </summary>
    public void CycleThroughInEditor()
    {
        message.hitpoints--;
        if (message.hitpoints == 0)
        {
            message.hitpoints = MAXHITPOINTS;
        }

        UpdateMaterialForHitpoint(false);
    }

    public string Material
    {
        get
        {
            return GetMaterialForSize(message.hitpoints);
        }
    }

    /// <summary>
    /// For example, size 2 gives "splitter_2_material".
    /// </summary>
    public static string GetMaterialForSize(int size)
    {
        return String.Format("splitter_{0}_material", size);
    }

    /// <summary>
    /// Returns early while the prefab's renderer is not there yet. With hideUntilLoaded the
    /// renderer stays disabled until the callback receives a non-null material, so a null result
    /// leaves the tile hidden.
    /// </summary>
    public void UpdateMaterialForHitpoint(bool hideUntilLoaded)
    {
        if (Renderer == null)
        {
            return;
        }

        if (hideUntilLoaded)
        {
            Renderer.enabled = false;
            MaterialLoader.LoadMaterialOnObjectWithRenderer(gameObject, Material, Renderer, delegate(Material material)
            {
                if (material != null)
                {
                    Renderer.enabled = true;
                }
            });
        }
        else
        {
            MaterialLoader.LoadMaterialOnObjectWithRenderer(gameObject, Material, Renderer, null);
        }
    }

    public int PotentialPieces
    {
        get
        {
            return PotentialChildrenForSize(message.hitpoints);
        }
    }

    /// <summary>
    /// The cases compare against the constants' values, so size 3 returns 2 * 2 = 4 and size 2
    /// returns 2. Every other size, including 1 and 0, returns 1.
    /// </summary>
    public static int PotentialChildrenForSize(int size)
    {
        switch(size)
        {
            case MAXHITPOINTS:
                return NUMCHILDREN * NUMCHILDREN;
            case NUMCHILDREN:
                return NUMCHILDREN;
        }
        return 1;
    }

    /// <summary>
    /// Sums PotentialPieces over every slot whose tile has a splitter as its primary property; one
    /// splitter of size 3 and one of size 1 give 4 + 1 = 5.
    /// </summary>
    public static int GetPotentialSplittersOnBoard(IPuzzleBoard board)
    {
        var ret = 0;
        var slots = board.SlotWithTileEnumerator<TileSlot>();
        while (slots.MoveNext())
        {
            var slot = slots.Current;
            if (slot.TileObject.PrimaryProperty.PropertyType() != TilePrimaryPropertyType.Splitter)
            {
                continue;
            }

            TilePrimaryPropertySplitter splitter = slot.TileObject.PrimaryPropertyForType<TilePrimaryPropertySplitter>();
            ret += splitter.PotentialPieces;
        }
        return ret;
    }
}

}
