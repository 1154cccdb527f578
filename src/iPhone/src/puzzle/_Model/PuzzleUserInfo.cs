/*
 * Exposes the puzzle part of the user's game-context data: the hints switch, two infinite-energy
 * timing values and an inventory of item counts keyed by bonus type. Reads and writes go straight
 * to Data.PuzzleUserInfo, and changing the hints switch also queues a change event.
 */
using System.Collections.Generic;
using Belsavel.Core;
using Belsavel.Core.ChangeEvents;
using Belsavel.Core.GameContext;

namespace Belsavel.Puzzle
{
    public class PuzzleUserInfo : GameContextModel<IPuzzleUserInfoMessage, PuzzleUserInfo>
    {
        public PuzzleUserInfo()
        { }

        public bool HintsEnabled
        {
            get { return Data.PuzzleUserInfo.isHintsEnabled; }   
            set {
                Data.PuzzleUserInfo.isHintsEnabled = value;
                // The event carries the stored value after the write, so listeners see the new
                // setting.
                PuzzleHintsChangeEventMessage changeEvent = new PuzzleHintsChangeEventMessage();
                changeEvent.hintsEnabled = Data.PuzzleUserInfo.isHintsEnabled;
                changeEvent.QueueEvent();
            }
        }

        public int TimeForInfiniteEnergy
        {
            get { return Data.PuzzleUserInfo.timeForInfiniteEnergy; }
            set { Data.PuzzleUserInfo.timeForInfiniteEnergy = value; }
        }

        public int InfiniteEnergyLastCheckPoint
        {
            get { return Data.PuzzleUserInfo.infiniteEnergyLastCheckPoint; }
            set { Data.PuzzleUserInfo.infiniteEnergyLastCheckPoint = value; }
        }

        public Dictionary<int, int> Inventory
        {
            // Returns the stored dictionary itself, so changes made through it go straight into
            // the data.
            get { return Data.PuzzleUserInfo.inventory.data; }
        }

        public int QuantityForItem(int bonusType)
        {
            return Inventory.GetValueOrDefault(bonusType);
        }

        public void AddItem(int bonusType, int quantity)
        {
            // A missing entry starts from the default count; for example, no entry plus 3 stores
            // 3.
            int currentQuantity = Inventory.GetValueOrDefault(bonusType);
            currentQuantity += quantity;
            Inventory.Update(bonusType, currentQuantity);
        }

        public void RemoveSingleItem(int bonusType)
        {
            int currentQuantity = Inventory.GetValueOrDefault(bonusType);
            currentQuantity -= 1;
            // A count that falls to exactly zero removes the entry rather than storing zero; for
            // example, 1 leaves no entry, while 3 becomes 2.
            if (currentQuantity == 0)
            {
                Inventory.Remove(bonusType);
            }
            else
            {
                Inventory.Update(bonusType, currentQuantity);
            }
        }
    }
}
