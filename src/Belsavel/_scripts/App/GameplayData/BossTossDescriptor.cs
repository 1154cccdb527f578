/*
 * Describes one thing a boss can toss onto a board slot: either a tile primary property that
 * replaces the tile's own, or a tile slot property added to the slot. Each descriptor builds its
 * property or message once in its constructor and records the image shown for it. The source is
 * either a level message or a type plus the boss's per-type layer counts. IsValidSlot defers to
 * the board's boss-target check with the level entrances, ApplyToSlot places the effect, and
 * PotentialCount reports how many pieces one toss can yield.
 */
using System.Collections.Generic;
using Belsavel.Core;
using Belsavel.Core.Protobuf;
using UnityEngine;

// Boss Toss
namespace Belsavel.Game
{
    public class BossTossDescriptorTilePrimaryProperty : IBossTossDescriptor
    {
        public string ImageName { get; set; }
        /// <summary>
        /// Built once per descriptor and handed to the tile in ApplyToSlot.
        /// </summary>
        private ITilePrimaryProperty _property;

        /// <summary>
        /// Only Breakable and SpreadablePlus messages are handled. For any other type neither the
        /// property nor ImageName is set.
        /// </summary>
        public BossTossDescriptorTilePrimaryProperty(TilePrimaryPropertyMessage message, GoalBossMessage bossMessage)
        {
            TilePrimaryPropertyType type = message.type;
            switch (type)
            {
                case TilePrimaryPropertyType.Breakable:
                    _property = new TilePrimaryPropertyBreakable();
                    _property.SetupWithMessage(message.breakable);
                    ImageName = message.breakable.BossTossImage();
                    break;
                case TilePrimaryPropertyType.SpreadablePlus:
                    _property = new TilePrimaryPropertySpreadablePlus();
                    _property.SetupWithMessage(message.spreadablePlus);
                    ImageName = message.spreadablePlus.BossTossImage();
                    break;
            }
        }

        /// <summary>
        /// Builds a default message for the type and fills its strength from the boss's layer
        /// counts, keyed by the type's integer value. A missing entry gives the default of 0.
        /// </summary>
        public BossTossDescriptorTilePrimaryProperty(TilePrimaryPropertyType tilePrimaryPropertyType, GoalBossMessage bossMessage)
        {
            switch (tilePrimaryPropertyType)
            {
                case TilePrimaryPropertyType.Breakable:
                {
                    var message = new TilePrimaryPropertyBreakableMessage();
                    message.count = bossMessage.tilePropertyLayerCounts.data.GetValueOrDefault((int)tilePrimaryPropertyType);
                    _property = new TilePrimaryPropertyBreakable();
                    _property.SetupWithMessage(message);
                    ImageName = message.BossTossImage();
                    break;
                }
                case TilePrimaryPropertyType.Splitter:
                {
                    var message = new TilePrimaryPropertySplitterMessage();
                    // Splitter hitpoints are held to 1–3: a missing or 0 count gives 1, and a
                    // count of 5 gives 3.
                    message.hitpoints = Mathf.Clamp(bossMessage.tilePropertyLayerCounts.data.GetValueOrDefault((int)tilePrimaryPropertyType), 1, 3);
                    _property = new TilePrimaryPropertySplitter();
                    _property.SetupWithMessage(message);
                    ImageName = message.BossTossImage();
                    break;
                }
                case TilePrimaryPropertyType.Spreadable:
                {
                    var message = new TilePrimaryPropertySpreadableMessage();
                    _property = new TilePrimaryPropertySpreadable();
                    _property.SetupWithMessage(message);
                    // Spreadable takes no layer count, so its image comes from the static
                    // ingredient image.
                    ImageName = TilePrimaryPropertySpreadable.IngredientImage();
                    break;
                }
                case TilePrimaryPropertyType.SpreadablePlus:
                {
                    var message = new TilePrimaryPropertySpreadablePlusMessage();
                    // The layer is taken unclamped, so a missing count leaves it at 0.
                    message.layer = bossMessage.tilePropertyLayerCounts.data.GetValueOrDefault((int)tilePrimaryPropertyType);
                    _property = new TilePrimaryPropertySpreadablePlus();
                    _property.SetupWithMessage(message);
                    ImageName = message.BossTossImage();
                    break;
                }
            }
        }

        public TilePrimaryPropertyType PropertyType()
        {
            return _property.PropertyType();
        }

        public void ApplyToSlot(TileSlot slot)
        {
            slot.TileObject.PrimaryProperty = _property;
        }

        /// <summary>
        /// Defers entirely to the board, passing this descriptor along with the level entrances.
        /// </summary>
        public bool IsValidSlot(AppBoardController boardController, TileSlot slot)
        {
            AppPuzzleBoard board = (AppPuzzleBoard)boardController.Board;
            if (!board.SlotIsValidBossTarget(slot, boardController.levelState.entrances, this))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A Splitter reports how many pieces it can produce; every other property counts as one.
        /// </summary>
        public int PotentialCount()
        {
            if (PropertyType() == TilePrimaryPropertyType.Splitter)
            {
                var tileProperty = _property as TilePrimaryPropertySplitter;
                return tileProperty.PotentialPieces;
            }
            return 1;
        }
    }

    /// <summary>
    /// Adds a slot property rather than changing the tile. Only Trapped is built, with its count
    /// taken from the boss's slot-property layer counts.
    /// </summary>
    public class BossTossDescriptorTileSlotProperty : IBossTossDescriptor
    {
        private TileSlotPropertyType _propertyType;
        private ProtobufMessage _message;
        public string ImageName { get; set; }

        public BossTossDescriptorTileSlotProperty(TileSlotPropertyType slotPropertyType, GoalBossMessage bossMessage)
        {
            _propertyType = slotPropertyType;
            switch (_propertyType)
            {
                case TileSlotPropertyType.Trapped:
                    {
                        var message = new TileSlotPropertyTrappedMessage();
                        message.count = bossMessage.tileSlotPropertyLayerCounts.data.GetValueOrDefault((int)_propertyType);
                        _message = message;
                        ImageName = message.BossTossImage();
                        break;
                    }
            }
        }

        public TileSlotPropertyType PropertyType()
        {
            return _propertyType;
        }

        public void ApplyToSlot(TileSlot slot)
        {
            // The property is obtained from the factory for the stored message each time a slot is
            // targeted.
            slot.AddProperty(_propertyType, TileSlotPropertyFactory.TileSlotPropertyForProtobufMessage(_propertyType, _message));
        }

        public bool IsValidSlot(AppBoardController boardController, TileSlot slot)
        {
            AppPuzzleBoard board = (AppPuzzleBoard)boardController.Board;
            if (!board.SlotIsValidBossTarget(slot, boardController.levelState.entrances, this))
            {
                return false;
            }

            return true;
        }

        public int PotentialCount()
        {
            return 1;
        }
    }
}
