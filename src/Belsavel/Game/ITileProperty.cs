/*
 * Contract for a tile's property. A property is set up from a protobuf message, can be copied back
 * out as one, and owns a game object under its tile. It reacts to direct and adjacent matches. A
 * long set of yes-or-no checks covers removal, falling, swapping, matching, stacking with slot
 * properties, and which specials, swaps, pinatas, burrows, splitters, spreadables and fireworks
 * affect it.
 */
using System.Collections.Generic;
using Belsavel.Core.Protobuf;

namespace Belsavel.Game
{
    public interface ITileProperty
    {
        RecipeAmountMessage RecipeAmountMessage { get; }
        List<ParticleDescriptor> RemovalParticles { get; }

        void SetupWithMessage(ProtobufMessage msg);
        /// <summary>
        /// The previous primary property is optional and defaults to null.
        /// </summary>
        void SetupGameObject(Tile parent, ITileProperty previousPrimaryProperty = null);
        void DestroyGameObject(bool shouldScore, bool isRecipe);
        ProtobufMessage MessageCopy();
        /// <summary>
        /// The delay is passed in with the match, so effects can be staggered.
        /// </summary>
        bool UpdateWithMatch(Tile t, MatchedTiles match, float delay);
        void UpdateWithAdjacentMatch(Tile t, float delay);
        bool CanBeRemoved();
        bool CanFall();
        bool CanBeSwapped();
        bool CanMatchWith(Tile t);
        bool AffectedBySpecialTileType(SpecialTileType specialTileType);
        bool AffectedBySpecialSwapType(SpecialSwapType swapType);
        bool Reshufflable();
        bool Controllable();
        bool AffectedByAdjacentMatch(TileSlot slot = null);
        bool CanBeStackedWithSlotProperty(TileSlotPropertyType slotType);
        bool AffectedByPinata();
        bool AffectedByBurrow();
        bool AffectedBySplitter();
        bool AffectedBySpreadable();
        bool PrioritizedByFirework();
        bool AffectUnderlyingSlotOnMatch();
    }
}
