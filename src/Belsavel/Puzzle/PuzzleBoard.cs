/*
 * Owns a Width by Height grid of tile slots and the strategies that act on it. Initialize stores
 * the injected picker, initializer, match finder, validator and factories, builds every slot
 * through the slot factory, and links each slot to its orthogonal neighbors. The other members
 * read the grid or forward to those strategies, so Initialize must run first. Until it does, Slots
 * is null, SlotsInitialized is false, slot lookups return null and the strategy properties are
 * null.
 */
using System.Collections.Generic;
using Belsavel.Core.Protobuf;
using Belsavel.Levels;
using UnityEngine;

namespace Belsavel.Puzzle
{
    public class PuzzleBoard : MonoBehaviour, IPuzzleBoard
    {
        /// <summary>
        /// Static, so every board shares it: the latest Initialize call sets the offset used by all
        /// instances and by the static WorldPositionFromGamePosition.
        /// </summary>
        protected static Vector2 _worldOffset;

        [SerializeField]
        private int _width = 9;
        [SerializeField]
        private int _height = 9;

        private ITileSlot[,] _slots;

        public ITileSlot[,] Slots
        {
            get { return _slots; }
        }

        public int Width
        {
            get { return _width; }
        }

        public int Height
        {
            get { return _height; }
        }

        public bool SlotsInitialized
        {
            get { return _slots != null; }
        }

        public ITilePicker TilePicker { get; private set; }
        public IBoardInitializer BoardInitializer { get; private set; }
        public IMatchFinder MatchFinder { get; private set; }
        public IMoveValidator MoveValidator { get; private set; }
        public ITileSlotFactory SlotFactory { get; private set; }
        public ITileFactory TileFactory { get; private set; }

        public void Initialize(IBoardInitializer boardInitializer, ITilePicker tilePicker, IMatchFinder matchFinder, IMoveValidator moveValidator, ITileSlotFactory slotFactory, ITileFactory tileFactory, Vector2 worldOffset)
        {
            BoardInitializer = boardInitializer;
            TilePicker = tilePicker;
            MatchFinder = matchFinder;
            MoveValidator = moveValidator;
            SlotFactory = slotFactory;
            TileFactory = tileFactory;
            _worldOffset = worldOffset;

            // Every slot is created before any linking, because while the first loop runs, a
            // slot's right and lower neighbors do not exist yet.
            _slots = new ITileSlot[Width, Height];
            for (int x = 0; x < Width; x++)
            {
                for (int y = 0; y < Height; y++)
                {
                    _slots[x, y] = SlotFactory.MakeTileSlot(WorldPositionFromGamePosition(x, y), x, y);
                }
            }

            for (int x = 0; x < Width; x++)
            {
                for (int y = 0; y < Height; y++)
                {
                    ITileSlot slot = _slots[x, y];
                    // Cleared so each list holds exactly the neighbors found here, whatever the
                    // factory left in it.
                    slot.Neighbors.Clear();
                    // Neighbors are added as up (y - 1), right, down, left. Off-grid positions are
                    // skipped, so a corner slot gets two neighbors and an edge slot three.
                    AddNeighbor(slot, x, y - 1);
                    AddNeighbor(slot, x + 1, y);
                    AddNeighbor(slot, x, y + 1);
                    AddNeighbor(slot, x - 1, y);
                }
            }
        }

        private void AddNeighbor(ITileSlot slot, int x, int y)
        {
            ITileSlot neighbor = SlotAtPosition<ITileSlot>(x, y);
            if (neighbor != null)
            {
                slot.Neighbors.Add(neighbor);
            }
        }

        public virtual void SetupForLevel(ILevelDataMessage levelData)
        {
            // The tile picker is optional, and it is set up for the level before the board
            // initializer runs.
            if (TilePicker != null)
            {
                TilePicker.Setup(levelData);
            }
            BoardInitializer.SetupBoard(levelData, this);
        }

        public T SlotAtPosition<T>(int x, int y) where T : class, ITileSlot
        {
            // Also returns null when the slot is not a T, because of the as cast.
            if (_slots == null || x < 0 || y < 0 || x >= Width || y >= Height)
            {
                return null;
            }
            return _slots[x, y] as T;
        }

        public T SlotAtPosition<T>(float x, float y) where T : class, ITileSlot
        {
            // Floors each coordinate, e.g. (2.7, -0.3) becomes (2, -1), which is off the grid and
            // gives null.
            return SlotAtPosition<T>(Mathf.FloorToInt(x), Mathf.FloorToInt(y));
        }

        public SlotWithTileEnumerator<T> SlotWithTileEnumerator<T>() where T : class, ITileSlot
        {
            return new SlotWithTileEnumerator<T>(this);
        }

        public SlotEnumerator<T> SlotEnumerator<T>() where T : class, ITileSlot
        {
            return new SlotEnumerator<T>(this);
        }

        /// <summary>
        /// An off-grid row gives an empty list, as does a board that is not yet initialized.
        /// </summary>
        public List<ITileSlot> SlotsInRow(int y)
        {
            List<ITileSlot> slots = new List<ITileSlot>();
            for (int x = 0; x < Width; x++)
            {
                ITileSlot slot = SlotAtPosition<ITileSlot>(x, y);
                if (slot != null)
                {
                    slots.Add(slot);
                }
            }
            return slots;
        }

        public List<ITileSlot> SlotsInColumn(int x)
        {
            List<ITileSlot> slots = new List<ITileSlot>();
            for (int y = 0; y < Height; y++)
            {
                ITileSlot slot = SlotAtPosition<ITileSlot>(x, y);
                if (slot != null)
                {
                    slots.Add(slot);
                }
            }
            return slots;
        }

        public Vector3 WorldPositionFromGamePosition(int x, int y)
        {
            return WorldPositionFromGamePosition(x, y, Width, Height);
        }

        public static Vector3 WorldPositionFromGamePosition(int x, int y, int width, int height)
        {
            // Flips y so that row 0 is highest: with height 9 and a zero offset, (0, 0) maps to
            // (0, 9, 0) and (3, 8) to (3, 1, 0).
            return new Vector3(x + _worldOffset.x, height - y + _worldOffset.y, 0f);
        }

        public ITile AddTileAtSlot(ITileSlot slot, ProtobufMessage message)
        {
            return TileFactory.MakeTileForSlot(message, slot);
        }

        public ITile AddFallingTile(ITileSlot slot, Vector3 position, ProtobufMessage message)
        {
            return TileFactory.MakeFallingTileForSlot(message, slot, position, this);
        }

        public bool IsValidMove(params ITileSlot[] tileSlots)
        {
            // Without a validator, no move is valid.
            if (MoveValidator == null)
            {
                return false;
            }
            return MoveValidator.IsValidMove(this, tileSlots);
        }
    }
}
