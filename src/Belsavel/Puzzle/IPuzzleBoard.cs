/*
 * Contract for a puzzle grid of tile slots addressed by x and y, together with the strategies that
 * act on it: tile picking, initialization, match finding, move validation, and slot and tile
 * factories. Callers set it up for a level, look up slots, convert grid positions to world
 * positions and add tiles.
 */
using System.Collections.Generic;
using Belsavel.Core.Protobuf;
using Belsavel.Levels;
using UnityEngine;

namespace Belsavel.Puzzle
{
    public interface IPuzzleBoard
    {
        ITileSlot[,] Slots { get; }
        int Width { get; }
        int Height { get; }
        /// <summary>
        /// PuzzleBoard reports true once its Initialize has built the slot array.
        /// </summary>
        bool SlotsInitialized { get; }
        ITilePicker TilePicker { get; }
        IBoardInitializer BoardInitializer { get; }
        IMatchFinder MatchFinder { get; }
        IMoveValidator MoveValidator { get; }
        ITileSlotFactory SlotFactory { get; }
        ITileFactory TileFactory { get; }

        void SetupForLevel(ILevelDataMessage levelData);
        T SlotAtPosition<T>(int x, int y) where T : class, ITileSlot;
        T SlotAtPosition<T>(float x, float y) where T : class, ITileSlot;
        SlotWithTileEnumerator<T> SlotWithTileEnumerator<T>() where T : class, ITileSlot;
        SlotEnumerator<T> SlotEnumerator<T>() where T : class, ITileSlot;
        List<ITileSlot> SlotsInRow(int y);
        List<ITileSlot> SlotsInColumn(int x);
        Vector3 WorldPositionFromGamePosition(int x, int y);
        ITile AddTileAtSlot(ITileSlot slot, ProtobufMessage message);
        ITile AddFallingTile(ITileSlot slot, Vector3 position, ProtobufMessage message);
        bool IsValidMove(params ITileSlot[] tileSlots);
    }
}
