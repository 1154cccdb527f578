/*
 * Represents a special tile (row, column or cross blaster, type destroyer, firework) as a tile's
 * primary property. SetupWithMessage must run first. It copies the protobuf message and picks the
 * SpecialTile strategy that later queries and the scoring in DestroyGameObject read.
 * SetupGameObject then loads the prefab chosen by FileName under the tile's behaviour transform.
 * Once the prefab has loaded, it tears down the previous property's visuals and, for blasters,
 * loads an idle overlay onto that prefab. DestroyGameObject hands the prefab and overlay back to
 * the object pool when one exists, destroys the holder and fires score events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Belsavel.Core;
using Belsavel.Core.Protobuf;
using Belsavel.UI;

namespace Belsavel.Game
{

public class TilePrimaryPropertySpecial : ITilePrimaryProperty
{
    /// <summary>
    /// Passes through the recipe amount held in message, so it only has meaning after
    /// SetupWithMessage has set message.
    /// </summary>
    public RecipeAmountMessage RecipeAmountMessage
    {
        get
        {
            return message.RecipeAmountMessage;
        }
    }

    /// <summary>
    /// Set by SetupWithMessage to a newly constructed message built from the input, not to the
    /// caller's own object.
    /// </summary>
    public TilePrimaryPropertySpecialMessage message;
    /// <summary>
    /// Strategy picked from message.specialType in SetupWithMessage; it stays null for any type
    /// that switch does not list, and AffectedBySpecialTileType, the Affected* queries and scoring
    /// all read it.
    /// </summary>
    public SpecialTile specialTile;

    // -- Private Properties

    GameObject _tileGameObject;
    /// <summary>
    /// Idle overlay loaded as a child of the tile prefab for blasters; it is set inside a load
    /// callback, so it may still be null when DestroyGameObject runs.
    /// </summary>
    GameObject _overlayGameObject;
    /// <summary>
    /// Prefab path from FileName, reused as the pool key when the loaded prefab is handed back to
    /// the object pool.
    /// </summary>
    string _fileName;
    /// <summary>
    /// Overlay prefab name, also used as its pool key; only the blaster cases in SetupGameObject
    /// assign it.
    /// </summary>
    string _overlayFileName;
    /// <summary>
    /// Created on the first read of RemovalParticles and cached, so every caller gets the same list
    /// instance.
    /// </summary>
    List<ParticleDescriptor> _removalParticles;

    // -- Callbacks From ITileProperty

    public TilePrimaryPropertyType PropertyType()
    {
        return TilePrimaryPropertyType.Special;
    }

    /// <summary>
    /// Builds the registry key from the tile colour's integer value; for example, a colour whose
    /// value is 3 looks up "PIECE_MATCH_3".
    /// </summary>
    public string PieceMatchParticleName()
    {
        return AssetRegistry.Instance.GetAssetName("PIECE_MATCH_" + (int)(message.tileColor));
    }

    public List<ParticleDescriptor> RemovalParticles
    {
        get
        {
            if (_removalParticles == null)
            {
                _removalParticles = new List<ParticleDescriptor>();
                switch(specialTile.Type)
                {
                    case SpecialTileType.Firework:
                        break;
                    case SpecialTileType.RowBlaster:
                        break;
                    case SpecialTileType.ColumnBlaster:
                        break;
                    case SpecialTileType.CrossBlaster:
                        break;
                }
            }
            return _removalParticles;
        }
    }

    /// <summary>
    /// The cast assumes msg is a TilePrimaryPropertySpecialMessage, and any other message type
    /// throws InvalidCastException. The same specialType later drives FileName and the overlay
    /// choice in SetupGameObject.
    /// </summary>
    public void SetupWithMessage(ProtobufMessage msg)
    {
        message = new TilePrimaryPropertySpecialMessage((TilePrimaryPropertySpecialMessage)msg);
        switch (message.specialType)
        {
            case SpecialTileType.ColumnBlaster:
                specialTile = new SpecialTileColumnBlaster();
                break;
            case SpecialTileType.RowBlaster:
                specialTile = new SpecialTileRowBlaster();
                break;
            case SpecialTileType.CrossBlaster:
                specialTile = new SpecialTileCrossBlaster();
                break;
            case SpecialTileType.TypeDestroyer:
                specialTile = new SpecialTileTypeDestroyer();
                break;
            case SpecialTileType.Firework:
                specialTile = new SpecialTileFirework();
                break;
        }
    }

    /// <summary>
    /// Empty holder parented to the tile; DestroyGameObject checks whether it is null to decide if
    /// there is anything to tear down.
    /// </summary>
    GameObject gameObject;
    /// <summary>
    /// Clears this property's earlier visuals first, then returns without creating a holder if
    /// FileName finds no prefab. The previous property's visuals are destroyed only inside the load
    /// callback, so the old look stays on screen until the new prefab has arrived.
    /// </summary>
    public void SetupGameObject(Tile tile, ITileProperty previousPrimaryProperty)
    {
        DestroyGameObject(false, false);

        _fileName = FileName(message.tileColor, message.specialType);
        if (_fileName == null)
        {
            return;
        }
        gameObject = new GameObject();
        // Passing false for worldPositionStays keeps the holder's local transform relative to the
        // tile, so it sits at the tile's position.
        gameObject.transform.SetParent(tile.tileBehaviour.transform, false);
        PrefabLoader.InstantiateOnObject(gameObject, _fileName, delegate(GameObject loadedObject)
        {
            _tileGameObject = loadedObject;

            if (previousPrimaryProperty != null)
            {
                previousPrimaryProperty.DestroyGameObject(false, false);
            }

            // Only the three blaster types assign an overlay name here; on a fresh instance any
            // other type leaves it null and no overlay is loaded.
            switch (message.specialType)
            {
                case SpecialTileType.ColumnBlaster:
                    _overlayFileName = "blaster_idle_v";
                    break;
                case SpecialTileType.RowBlaster:
                    _overlayFileName = "blaster_idle_h";
                    break;
                case SpecialTileType.CrossBlaster:
                    _overlayFileName = "blaster_idle_x";
                    break;
            }
            if (_overlayFileName != null)
            {
                // The overlay is instantiated on the loaded tile prefab, not on the holder, so it
                // follows that prefab.
                PrefabLoader.InstantiateOnObject(loadedObject, _overlayFileName, delegate(GameObject overlayObject)
                {
                    _overlayGameObject = overlayObject;
                });
            }
        });
    }

    /// <summary>
    /// Blasters reuse the normal-tile prefab for their colour, looked up by the colour's integer
    /// value, and TryGetValue leaves path null when that colour has no entry. Type destroyers and
    /// fireworks use a single prefab that does not depend on colour. Any other type yields null,
    /// which makes SetupGameObject skip loading.
    /// </summary>
    string FileName(Tile.Color tileColor, SpecialTileType specialTileType)
    {
        var map = AppConstants.Instance.TilePrefabs;

        string path = null;
        switch(specialTileType)
        {
            case SpecialTileType.RowBlaster:
            case SpecialTileType.ColumnBlaster:
            case SpecialTileType.CrossBlaster:
                map.normalTiles.data.TryGetValue((int)tileColor, out path);
                break;
            case SpecialTileType.TypeDestroyer:
                path = map.typeDestroyerTile;
                break;
			case SpecialTileType.Firework:
                path = map.fireworkTile;
                break;
        }
        return path;
    }

    /// <summary>
    /// Returns early when no holder exists, so SetupGameObject can call this unconditionally and
    /// repeated calls do nothing.
    /// </summary>
    public void DestroyGameObject(bool shouldScore, bool isRecipe)
    {
        if (gameObject == null)
        {
            return;
        }

        // With a pool present, the overlay is offered to it first and destroyed outright if the
        // pool declines it; the tile prefab is offered with the same argument 5.
        if(ObjectPool.Instance != null)
        {
            if(_overlayGameObject != null)
            {
                if (!ObjectPool.Instance.AddObject(_overlayGameObject, _overlayFileName, 5))
                {
                    UnityEngine.Object.Destroy(_overlayGameObject);
                }
            }
            ObjectPool.Instance.AddObject(_tileGameObject, _fileName, 5);
        }

        UnityEngine.Object.Destroy(gameObject);
        gameObject = null;

        // Inside a recipe the removal scores Recipe. Outside a recipe, blasters also score
        // NormalRemoval while type destroyers and fireworks do not. Every scored removal then
        // fires Special as well, so a scored row blaster outside a recipe triggers NormalRemoval
        // and then Special.
        if (shouldScore)
        {
            if (isRecipe)
            {
                ScoreCalculator.TriggerScoreUpdatedForType(ScoreCalculator.ScoreType.Recipe);
            }
            else
            {
                switch (specialTile.Type)
                {
                    case SpecialTileType.RowBlaster:
                    case SpecialTileType.ColumnBlaster:
                    case SpecialTileType.CrossBlaster:
                        ScoreCalculator.TriggerScoreUpdatedForType(ScoreCalculator.ScoreType.NormalRemoval);
                        break;
                }
            }
            ScoreCalculator.TriggerScoreUpdatedForType(ScoreCalculator.ScoreType.Special);
        }
    }

    public ProtobufMessage MessageCopy()
    {
        return new TilePrimaryPropertySpecialMessage(message);
    }

    /// <summary>
    /// Reports the match as handled without changing any state; whether the tile goes is left to
    /// CanBeRemoved.
    /// </summary>
    public bool UpdateWithMatch(Tile t, MatchedTiles match, float delay)
    {

        return true;
    }

    public void UpdateWithAdjacentMatch(Tile t, float delay)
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

    /// <summary>
    /// Type destroyers and fireworks never match. A blaster matches only a tile whose TileColor
    /// equals the colour stored in its message.
    /// </summary>
    public bool CanMatchWith(Tile t)
    {
        switch(message.specialType)
        {
            case SpecialTileType.Firework:
            case SpecialTileType.TypeDestroyer:
                return false;
        }

        if(message.tileColor != t.TileColor)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Delegates to the SpecialTile strategy chosen in SetupWithMessage.
    /// </summary>
    public bool AffectedBySpecialTileType(SpecialTileType specialTileType)
    {
        return specialTile.AffectedBySpecialTile(specialTileType);
    }

    public bool AffectedBySpecialSwapType(SpecialSwapType swapType)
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
        return true;
    }

    /// <summary>
    /// Only the three blasters are affected; type destroyers and fireworks return false.
    /// </summary>
    public bool AffectedByPinata()
    {
        switch (specialTile.Type)
        {
            case SpecialTileType.RowBlaster:
            case SpecialTileType.ColumnBlaster:
            case SpecialTileType.CrossBlaster:
                return true;
        }
        return false;
    }

    /// <summary>
    /// Same rule as AffectedByPinata: blasters only.
    /// </summary>
    public bool AffectedByBurrow()
    {
        switch (specialTile.Type)
        {
            case SpecialTileType.RowBlaster:
            case SpecialTileType.ColumnBlaster:
            case SpecialTileType.CrossBlaster:
                return true;
        }
        return false;
    }

    /// <summary>
    /// Same rule as AffectedByPinata: blasters only.
    /// </summary>
    public bool AffectedBySplitter()
    {
        switch (specialTile.Type)
        {
            case SpecialTileType.RowBlaster:
            case SpecialTileType.ColumnBlaster:
            case SpecialTileType.CrossBlaster:
                return true;
        }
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

    /// <summary>
    /// Fireworks leave the underlying slot untouched on a match; every other type affects it.
    /// </summary>
    public bool AffectUnderlyingSlotOnMatch()
    {
        switch (specialTile.Type)
        {
            case SpecialTileType.Firework:
                return false;
        }
        return true;
    }

    /// <summary>
    /// Type destroyers and fireworks report None whatever tileColor the message stores, consistent
    /// with CanMatchWith excluding them; blasters report their message colour.
    /// </summary>
    public Tile.Color TileColor()
    {
        switch (message.specialType)
        {
            case SpecialTileType.Firework:
            case SpecialTileType.TypeDestroyer:
                return Tile.Color.None;
        }

        return message.tileColor;
    }

    /// <summary>
    /// Acts on the holder created by SetupGameObject, so it needs that holder to exist.
    /// </summary>
    public void SetGameObjectActive(bool active)
    {
        this.gameObject.SetActive(active);
    }
}

}
