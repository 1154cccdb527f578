/*
 * Tracks a glass layer count from 0 to 3, along with a glass type, on a slot and shows it through
 * a child MeshRenderer. UpdateWithMatch decides whether a match reaches the glass by checking
 * walls, chain and trapped slot properties, and the primary property of the tile in the slot. When
 * the match does reach it, the count drops at once and the material change and break particle
 * follow after the match's removal delay, through a coroutine on this component. A count of zero
 * hides the renderer instead of removing the property, since ShouldBeRemoved always returns false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Belsavel.Core;
using Belsavel.Core.Protobuf;
using UnityEngine;
using Belsavel.Audio;

namespace Belsavel.Game
{
[Serializable]
public class TileSlotPropertyGlass : TileSlotProperty
{
    /// <summary>
    /// Holds count and glassType; it is set by SetupWithMessage, and UpdateMaterialForCount does
    /// nothing while it is null.
    /// </summary>
    public TileSlotPropertyGlassMessage message;
    MeshRenderer _renderer;
    /// <summary>
    /// Searched for among this component's children again on each get while the result is null.
    /// </summary>
    MeshRenderer Renderer
    {
        get
        {
            if (_renderer == null && this.gameObject != null)
            {
                _renderer = this.GetComponentInChildren<MeshRenderer>();
            }
            return _renderer;
        }
    }

    public override RecipeAmountMessage RecipeAmountMessage
    {
        get
        {
            return message.RecipeAmountMessage;
        }
    }

    public override List<TileSlotPropertyType> BlockedTileSlotPropertyTypes
    {
        get
        {
            // Glass blocks no other slot property types, and says so with null rather than an
            // empty list.
            return null;
        }
    }

    public override TileSlotPropertyType PropertyType
    {
        get
        {
            return TileSlotPropertyType.Glass;
        }
    }

    public override void SetupWithMessage(ProtobufMessage msg)
    {
        message = new TileSlotPropertyGlassMessage((TileSlotPropertyGlassMessage)msg);
    }

    public override ProtobufMessage MessageCopy()
    {
        return new TileSlotPropertyGlassMessage(message);
    }

    public override bool UpdateWithMatch(TileSlot slot, MatchedTiles match)
    {
        // Glass that is already cleared ignores the match; from here on match must not be null,
        // because its fields are read directly.
        if(message.count == 0) return false;

        // not removed by a blaster if a wall is in the way
        bool blockedByWall = this.BlockedByWall(slot, match.activatingSpecial);
        if(blockedByWall)
        {
            return false;
        }

        // chains take precedence
        if(slot.properties.ContainsKey(TileSlotPropertyType.Chain)) return true;
        // pow takes precedence
        if(slot.properties.ContainsKey(TileSlotPropertyType.Trapped)) return true;
        TilePrimaryPropertyType tilePropType;
        if(slot.TileObject != null) 
        {
            // The slot's tile must have a primary property here, because it is read without a null
            // check.
            tilePropType = slot.TileObject.PrimaryProperty.PropertyType();
            // breakable takes it
            if(tilePropType == TilePrimaryPropertyType.Breakable) return false;
            // splitter takes it
            if(tilePropType == TilePrimaryPropertyType.Splitter) return false;
            // spreadable takes it
            if(tilePropType == TilePrimaryPropertyType.Spreadable) return false;
            // spreadableplus takes it
            if(tilePropType == TilePrimaryPropertyType.SpreadablePlus) return false;
            // Chargeable and Deadweight tiles also report the match as used without reducing the
            // glass.
            if(tilePropType == TilePrimaryPropertyType.Chargeable) return true;
            if(tilePropType == TilePrimaryPropertyType.Deadweight) return true;
        }

        // By default the material is refreshed and the break particle played once the delay has
        // passed.
        bool shouldUpdateMaterial = true;
        bool shouldPlayParticle = true;

        // tile remover is special - always count as one
        if(match.activatingSpecial != null && match.activatingSpecial.bonusType == BonusType.BonusTypeTileRemover)
        {
            // Forcing the count to 1 lets the decrement below clear the glass in one hit, for
            // example 3 becomes 1 and then 0; the break particle is skipped for this bonus.
            message.count = 1;
            shouldUpdateMaterial = true;
            shouldPlayParticle = false;
        }
        // The count changes now; only the visuals wait for the match's removal delay.
        DecrementCount(shouldUpdateMaterial, shouldPlayParticle, match.RemovalDelay);
        return true;
    }

    public override bool ShouldBeRemoved()
    {
        // removal handled through update match
        return false;
    }

    public override void DestroyGameObject(bool isRecipe)
    {
        GameObject.Destroy(this.gameObject);
        // The glass's own object is destroyed and scored as PropertyDamage; isRecipe has no
        // effect.
        ScoreCalculator.TriggerScoreUpdatedForType(ScoreCalculator.ScoreType.PropertyDamage);
    }

    public override bool TileAffectsAdjacentMatch(TileSlot adjacentMatchSlot)
    {
        return true;
    }

    public override bool TileAffectedByAdjacentMatch()
    {
        return true;
    }

    public override bool TileAffectedBySpecialSwapType(SpecialSwapType swapType)
    {
        return true;
    }

    public override bool TileAffectedBySpecialTileType(SpecialTileType specialTileType)
    {
        return true;
    }

    public override bool TileCanBeUpdatedWithMatch(TileSlot slot, MatchedTiles match)
    {
        return true;
    }

    public override bool TileCanFall(Tile tile)
    {
        return true;
    }

    public override bool TilesCanBeSwapped(Tile tile, Tile otherTile)
    {
        return true;
    }

    public override bool CanMatch()
    {
        return true;
    }

    public override bool TileReshufflable()
    {
        return true;
    }

    public override void PlayRemovalParticles(GameObject parent)
    {
        string effectName = AssetRegistry.Instance.GetAssetName("ICE_BREAK");
        // The hit sound plays in the load callback, so it starts when the effect has loaded; the
        // particle is pooled under its prefab name with a limit of 20.
        Belsavel.Core.PrefabLoader.InstantiateOnObject(parent, effectName, delegate(GameObject loadedObject) {
            Singleton<AudioController>.Instance.PlaySFXNoOverlap( "sfx_glass_hit.wav", AudioPriorityRank.AudioPriorityRank10, 1.0f );
            OneShotParticle particle = loadedObject.GetComponent<OneShotParticle>();
            if (particle != null)
            {
                particle.shouldPool = true;
                particle.limit = 20;
                particle.prefabName = effectName;
            }
        });
    }

    public override bool CanBeTargetedByBoss()
    {
        return true;
    }

    public override bool TileTriggeredByEndGameBonus()
    {
        return true;
    }

    public override bool CanBeTargetedByPinata()
    {
        return true;
    }

    public override bool CanBeTargetedByBurrow()
    {
        return true;
    }

    public override bool CanBeTargetedBySplitter()
    {
        return true;
    }

    public override bool CanBeTargetedBySpreadable()
    {
        return true;
    }

    public override bool PrioritizedForFirework()
    {
        // Glass draws firework priority for as long as any layer remains.
        return message.count > 0;
    }

    public void IncrementCount()
    {
        // Blank glass cycles 1 to 2 to 3 and back to 1, never reaching 0; other types go from 3 to
        // 0, which hides the renderer.
        message.count+=1; //move to next count

        // wrap around past the last count
        if(message.count > 3)
        {
            if(message.glassType == GlassType.Blank)
            {
                message.count = 1;
            } else {
                message.count = 0;
            }
        }
        UpdateMaterialForCount();
    }

    private void DecrementCount(bool shouldUpdateMaterial, bool shouldPlayParticle, float delay)
    {
        // Returns without scoring or refreshing visuals when nothing is left to remove.
        if (message.count == 0) {
            return;
        }

        message.count-=1;
        // Only hits that leave glass behind raise a PropertyDamage score; the hit that clears it
        // raises none here.
        if(message.count > 0)
        {
            ScoreCalculator.TriggerScoreUpdatedForType(ScoreCalculator.ScoreType.PropertyDamage);
        }
        // The coroutine runs on this component, so if its GameObject is destroyed or deactivated
        // before the delay ends, the visual refresh never happens.
        this.StartCoroutine(RefreshVisualAfterDelay(delay, shouldUpdateMaterial, shouldPlayParticle));
    }

    IEnumerator RefreshVisualAfterDelay(float delay, bool shouldUpdateMaterial, bool shouldPlayParticle)
    {
        yield return new WaitForSeconds(delay);
        RefreshVisual(shouldUpdateMaterial, shouldPlayParticle);
    }

    void RefreshVisual(bool shouldUpdateMaterial, bool shouldPlayParticle)
    {
        if(shouldUpdateMaterial)
        {
            UpdateMaterialForCount();
        }

        if(shouldPlayParticle)
        {
            PlayRemovalParticles(this.gameObject);
        }
    }

    public void UpdateMaterialForCount()
    {
        // Does nothing until both the message and the renderer exist.
        if(message == null || Renderer == null) return;
        string material = "glass1_1_material";
        switch(message.count)
        {
            case 0:
                // Zero hides the glass and loads no material, so the last material stays on the
                // hidden renderer.
                Renderer.enabled = false;
                return;
            case 1:
                Renderer.enabled = true;
                // A single layer picks its material by glass type, and any type not listed, such
                // as Blank, keeps the default single-layer material.
                if(message.glassType == GlassType.Rectangle)
                {
                    material = "glass1_3_material";
                } else if(message.glassType == GlassType.Square) {
                    material = "glass1_2_material";
                } else if(message.glassType == GlassType.Special) {
                    material = "glass1_4_material";
                }
                break;
            case 2:
                Renderer.enabled = true;
                material = "glass2_material";
                break;
            case 3:
                Renderer.enabled = true;
                material = "glass3_material";
                break;
        }
        MaterialLoader.LoadMaterialOnObjectWithRenderer(this.gameObject, material, Renderer);
    }
}
}
