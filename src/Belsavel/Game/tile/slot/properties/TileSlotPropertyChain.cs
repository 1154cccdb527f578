/*
 * Marks a slot as part of one or more numbered chain regions, shows those numbers as text, and
 * draws a chain segment on each side where the neighbouring chain does not share all of its
 * regions. UpdateDirections finds the four orthogonal neighbours by grid position among the chains
 * it is given, then destroys or creates child segment objects to match, so it can be called again
 * after regions change. The chain blocks every other slot property type, stops tiles from falling,
 * swapping and matching, and ignores matches. It reports it should be removed once its region list
 * is empty, and PlayRemovalParticles spawns one break effect for each side that still has a
 * segment.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Belsavel.Core;
using Belsavel.Core.Protobuf;
using UnityEngine;

namespace Belsavel.Game
{
public class TileSlotPropertyChain : TileSlotProperty
{
    /// <summary>
    /// Holds the list of region numbers this chain belongs to.
    /// </summary>
    public TileSlotPropertyChainMessage message;
    /// <summary>
    /// Grid coordinates that UpdateDirections uses to find neighbours; they must be set before it
    /// runs.
    /// </summary>
    public int x;
    public int y;

    /// <summary>
    /// One child object per side; null means that side currently has no chain segment, which both
    /// UpdateDirections and PlayRemovalParticles rely on.
    /// </summary>
    GameObject _topChain;
    GameObject _rightChain;
    GameObject _leftChain;
    GameObject _bottomChain;

    TextMesh _regionText;
    /// <summary>
    /// Found lazily among this component's children and cached once found.
    /// </summary>
    TextMesh _RegionText
    {
        get
        {
            if (_regionText == null)
            {
                _regionText = this.GetComponentInChildren<TextMesh>();
            }

            return _regionText;
        }
    }

    public override RecipeAmountMessage RecipeAmountMessage
    {
        get
        {
            // A chain has no recipe amount.
            return null;
        }
    }

    List<TileSlotPropertyType> _blockedTileSlotPropertyTypes;
    /// <summary>
    /// Built once: every TileSlotPropertyType value except Chain, so no other slot property can
    /// share a slot with a chain.
    /// </summary>
    public override List<TileSlotPropertyType> BlockedTileSlotPropertyTypes
    {
        get
        {
            if(_blockedTileSlotPropertyTypes == null)
            {
                _blockedTileSlotPropertyTypes = new List<TileSlotPropertyType>();
                foreach(TileSlotPropertyType type in Enum.GetValues(typeof(TileSlotPropertyType)))
                {
                    if(type == TileSlotPropertyType.Chain) continue;
                    _blockedTileSlotPropertyTypes.Add(type);
                }
            }
            return _blockedTileSlotPropertyTypes;
        }
    }

    public override TileSlotPropertyType PropertyType
    {
        get
        {
            return TileSlotPropertyType.Chain;
        }
    }

    public override void SetupWithMessage(ProtobufMessage msg)
    {
        message = new TileSlotPropertyChainMessage((TileSlotPropertyChainMessage)msg);
    }

    public override ProtobufMessage MessageCopy()
    {
        return new TileSlotPropertyChainMessage(message);
    }

    public override bool UpdateWithMatch(TileSlot slot, MatchedTiles match)
    {
        // Matches never change a chain, so this always reports the match as unused.
        return false;
    }

    public override bool ShouldBeRemoved()
    {
        // The chain is due for removal only once it belongs to no region.
        return message.regions.Count == 0;
    }

    /// <summary>
    /// Destroys this component's own GameObject and always scores it as a PropertyRemoval; isRecipe
    /// has no effect.
    /// </summary>
    public override void DestroyGameObject(bool isRecipe)
    {
        GameObject.Destroy(this.gameObject);
        ScoreCalculator.TriggerScoreUpdatedForType(ScoreCalculator.ScoreType.PropertyRemoval);
    }

    public override bool TileAffectsAdjacentMatch(TileSlot adjacentMatchSlot)
    {
        return false;
    }

    public override bool TileAffectedByAdjacentMatch()
    {
        return false;
    }

    public override bool TileAffectedBySpecialSwapType(SpecialSwapType swapType)
    {
        return false;
    }

    public override bool TileAffectedBySpecialTileType(SpecialTileType specialTileType)
    {
        return false;
    }

    public override bool TileCanBeUpdatedWithMatch(TileSlot slot, MatchedTiles match)
    {
        return false;
    }

    public override bool TileCanFall(Tile tile)
    {
        return false;
    }

    public override bool TilesCanBeSwapped(Tile tile, Tile otherTile)
    {
        return false;
    }

    public override bool CanMatch()
    {
        return false;
    }

    public override bool TileReshufflable()
    {
        return false;
    }

    public override void PlayRemovalParticles(GameObject parent)
    {
        // Play one for each side that has a chain
        // add it to the given parent, so it is scrolled with the board
        if(_topChain != null)
        {
            // Top and bottom segments use the horizontal break effect placed half a unit above or
            // below the parent's origin; left and right use the vertical one offset sideways.
            string effectName = AssetRegistry.Instance.GetAssetName("CHAIN_BREAK_H");
            Belsavel.Core.PrefabLoader.InstantiateOnObject(parent, effectName, delegate(GameObject loadedObject) {
                loadedObject.transform.localPosition = new Vector3(0, 0.5f, 0);
            });
        }

        if(_bottomChain != null)
        {
            string effectName = AssetRegistry.Instance.GetAssetName("CHAIN_BREAK_H");
            Belsavel.Core.PrefabLoader.InstantiateOnObject(parent, effectName, delegate(GameObject loadedObject) {
                loadedObject.transform.localPosition = new Vector3(0, -0.5f, 0);
            });
        }

        if(_leftChain != null)
        {
            string effectName = AssetRegistry.Instance.GetAssetName("CHAIN_BREAK_V");
            Belsavel.Core.PrefabLoader.InstantiateOnObject(parent, effectName, delegate(GameObject loadedObject) {
                loadedObject.transform.localPosition = new Vector3(-0.5f, 0, 0);
            });
        }

        if(_rightChain != null)
        {
            string effectName = AssetRegistry.Instance.GetAssetName("CHAIN_BREAK_V");
            Belsavel.Core.PrefabLoader.InstantiateOnObject(parent, effectName, delegate(GameObject loadedObject) {
                loadedObject.transform.localPosition = new Vector3(0.5f, 0, 0);
            });
        }
    }

    public override bool CanBeTargetedByBoss()
    {
        return false;
    }

    public override bool TileTriggeredByEndGameBonus()
    {
        return false;
    }

        public override bool CanBeTargetedByPinata()
    {
        return false;
    }

    public override bool CanBeTargetedByBurrow()
    {
        return false;
    }

    public override bool CanBeTargetedBySplitter()
    {
        return false;
    }

    public override bool CanBeTargetedBySpreadable()
    {
        return false;
    }

    public override bool PrioritizedForFirework()
    {
        return false;
    }

    /// <summary>
    /// Sorts the region list in place, which also reorders the message, then joins it with commas:
    /// regions 3, 1, 2 show as "1,2,3", and an empty list shows empty text.
    /// </summary>
    public void UpdateRegions()
    {   
        StringBuilder regionBuilder = new StringBuilder();
        message.regions.Sort();
        for(int i = 0; i < message.regions.Count; i++)
        {
            regionBuilder.Append(message.regions[i]);
            if(i < message.regions.Count - 1)
            {
                regionBuilder.Append(",");
            }
        }
        // Throws a NullReferenceException if no TextMesh exists among the children.
        _RegionText.text = regionBuilder.ToString();
    }

    /// <summary>
    /// A side gets a segment when no chain sits at the adjacent position or when that neighbour
    /// lacks one of this chain's regions: with regions 1 and 2, a right neighbour in regions 1, 2
    /// and 3 removes the right segment, while one in region 1 only keeps it.
    /// </summary>
    public void UpdateDirections(Dictionary<int, HashSet<TileSlotPropertyChain>> chains)
    {
        // find chains for this set in adjacent positions
        List<ChainDirection> chainDirections = new List<ChainDirection>();

        TileSlotPropertyChain topChain = null;
        TileSlotPropertyChain bottomChain = null;
        TileSlotPropertyChain leftChain = null;
        TileSlotPropertyChain rightChain = null;

        bool shouldAddTopChain = true;
        bool shouldAddBottomChain = true;
        bool shouldAddLeftChain = true;
        bool shouldAddRightChain = true;

        bool found = false;

        // Every set in the dictionary is searched, so neighbours are matched by position
        // regardless of which key they are stored under.
        foreach(KeyValuePair<int, HashSet<TileSlotPropertyChain>> pair in chains)
        {
            foreach(TileSlotPropertyChain c in pair.Value)
            {
                // find top chain
                if(c.x == this.x && c.y == (this.y) - 1)
                {
                    topChain = c;
                    shouldAddTopChain = !AdjacentChainContainsRegions(c);
                } // find bottom chain
                else if(c.x == this.x && c.y == (this.y) + 1)
                {
                    bottomChain = c;
                    shouldAddBottomChain = !AdjacentChainContainsRegions(c);
                }// find left chain
                else if(c.x == (this.x) - 1 && c.y == this.y)
                {
                    leftChain = c;
                    shouldAddLeftChain = !AdjacentChainContainsRegions(c);
                }// find right chain
                else if(c.x == (this.x) + 1 && c.y == this.y)
                {
                    rightChain = c;
                    shouldAddRightChain = !AdjacentChainContainsRegions(c);
                }

                // The search stops once all four neighbours are found; if chains in several sets
                // share a position, the last one seen before stopping decides that side.
                found = topChain != null && bottomChain != null && leftChain != null && rightChain != null;
                if(found) break;
            }
            if(found) break;
        }
        // if no top chain, then add it to chainDirection list
        if(shouldAddTopChain)
        {
            // A new segment is queued only if the side has none yet, so repeated calls do not
            // create duplicates.
            if(_topChain == null)
            {
                chainDirections.Add(ChainDirection.Top);
            }
        } else {
            // if top chain, then remove it
            if(_topChain != null)
            {
                GameObject.Destroy(_topChain);
                _topChain = null;
            }
        }

        // if no right chain, then add it to chainDirection list
        if(shouldAddRightChain)
        {
            if(_rightChain == null)
            {
                chainDirections.Add(ChainDirection.Right);
            }
        } else {
            // if right chain, then remove it
            if(_rightChain != null)
            {
                GameObject.Destroy(_rightChain);
                _rightChain = null;
            }
        }

        // if no left chain, then add it to chainDirection list
        if(shouldAddLeftChain)
        {
            if(_leftChain == null)
            {
                chainDirections.Add(ChainDirection.Left);
            }
        } else {
            // if left chain, then remove it
            if(_leftChain != null)
            {
                GameObject.Destroy(_leftChain);
                _leftChain = null;
            }
        }


        // if no bottom chain, then add it to chainDirection list
        if(shouldAddBottomChain)
        {
            if(_bottomChain == null)
            {
                chainDirections.Add(ChainDirection.Bottom);
            }
        } else {
            // if bottom chain, then remove it
            if(_bottomChain != null)
            {
                GameObject.Destroy(_bottomChain);
                _bottomChain = null;
            }
        }

        // Each queued side gets a new child object, parented without changing its local transform,
        // with the prefab named for that side loaded onto it.
        foreach(ChainDirection chainDirection in chainDirections)
        {
            string materialName = null;
            // update to new chains
            GameObject parent = null;
            switch(chainDirection)
            {
                case ChainDirection.Top:
                    materialName = "chain_top";
                    _topChain = new GameObject();
                    _topChain.transform.SetParent(this.gameObject.transform, false);
                    parent = _topChain;
                    break;
                case ChainDirection.Bottom:
                    materialName = "chain_bottom";
                    _bottomChain = new GameObject();
                    _bottomChain.transform.SetParent(this.gameObject.transform, false);
                    parent = _bottomChain;
                    break;
                case ChainDirection.Left:
                    materialName = "chain_left";
                    _leftChain = new GameObject();
                    _leftChain.transform.SetParent(this.gameObject.transform, false);
                    parent = _leftChain;
                    break;
                case ChainDirection.Right:
                    materialName = "chain_right";
                    _rightChain = new GameObject();
                    _rightChain.transform.SetParent(this.gameObject.transform, false);
                    parent = _rightChain;
                    break;
            }
            PrefabLoader.InstantiateOnObject(parent, materialName);
        }
    }

    /// <summary>
    /// Returns true when every region of this chain is also in the neighbour's list, and true when
    /// this chain has no regions. The test is one-way: this chain in region 1 next to one in
    /// regions 1 and 2 shows no segment on its side, but the neighbour still shows one facing back.
    /// </summary>
    private bool AdjacentChainContainsRegions(TileSlotPropertyChain adjacentChain)
    {
        foreach(int region in message.regions)
        {
            if(!adjacentChain.message.regions.Contains(region)) return false;
        }
        return true;
    }
}
}
