/*
 * Tracks the player's energy: a capped amount that refills by a fixed increment every recovery
 * interval, plus a timed infinite-energy mode. Energy and its last refill checkpoint live in
 * Data.UserInfo, while the infinite-energy duration and start time live in the PuzzleUserInfo
 * singleton; an in-memory flag mirrors whether that mode is running. Nothing ticks on its own:
 * reading Energy() first resyncs the infinite-energy flag, which may end the mode and refill
 * energy, then advances the refill checkpoint to now. Interval and increment come from dataSource
 * and read as zero without one.
 */
using UnityEngine;
using Belsavel.Puzzle;
using Belsavel.Core;

namespace Belsavel.Energy
{
    public class EnergyManager : Belsavel.Core.GameContextModel<Belsavel.Core.GameContext.IUserInfoMessage, EnergyManager>, IEnergyManager
    {
        /// <summary>
        /// While null, both interval and increment read as 0, which stops refills and makes
        /// TimeUntilNextEnergy return 0.
        /// </summary>
        public IEnergyDataSource dataSource;
        /// <summary>
        /// Not persisted; UpdateInfiniteEnergy sets it again from the stored end time, so after a
        /// reload it turns true on the next Energy() or IsInfiniteEnergyActive() call.
        /// </summary>
        private bool isInfiniteEnergyActive = false; 
        
        public int MaxEnergy()
        {
            var maxEnergy = this.Data.UserInfo.maxEnergy;
            return maxEnergy;
        }

        public bool IsInfiniteEnergyActive()
        {
            UpdateInfiniteEnergy();
            return this.isInfiniteEnergyActive;
        }

        public int TimeUntilNextEnergy()
        {
            // Energy() runs the checkpoint update first, so this compares the refilled amount;
            // only an exact match with the cap returns 0.
            if(this.Energy() == this.MaxEnergy())
            {
                return 0;
            }

            var now = (int)TimeUtils.Now; 
            int energyRecoveryTime = this.EnergyRecoveryTime();
            // A zero interval would make the modulo below divide by zero.
            if(energyRecoveryTime == 0)
            {
                return 0;
            }
            // Time left in the current interval, e.g. interval 300 with 420 s since the
            // checkpoint: 420 % 300 = 120 elapsed, so 180 remain.
            int timeUntilNextEnergy = (energyRecoveryTime - ((now - this.Data.UserInfo.energyLastCheckpoint) % energyRecoveryTime)); 
            return timeUntilNextEnergy;
        }

        public int TimeUntilInfiniteEnergyStop()
        {
            int now = (int)TimeUtils.Now;
            var timeForInfiniteEnergy = Singleton<PuzzleUserInfo>.Instance.TimeForInfiniteEnergy;
            var infiniteEnergyLastCheckPoint = Singleton<PuzzleUserInfo>.Instance.InfiniteEnergyLastCheckPoint;
            // Start plus duration minus now, e.g. a 3600 s duration started 600 s ago gives 3000;
            // the result turns negative once the end has passed.
            var timeUntilInfiniteEnergyStops = timeForInfiniteEnergy - (now - infiniteEnergyLastCheckPoint);
            return timeUntilInfiniteEnergyStops;
        }

        public int TimeUntilFullEnergy()
        {
            // A cap of 0 counts as 1 here, and the stored energy is read without a refresh.
            int energyRemaining = Mathf.Max(this.MaxEnergy(), 1) - this.Data.UserInfo.energy;
            if(energyRemaining <= 0)
            {
                return 0;
            }

            var energyIncrement = this.EnergyIncrement();
            if(energyIncrement >= energyRemaining)
            {
                return TimeUntilNextEnergy();
            }
            else
            {
                // The next tick, then the rest in whole intervals, e.g. cap 5, energy 2, increment
                // 1, interval 300: 3 remain, so TimeUntilNextEnergy() + ceil(2 / 1) * 300 = next +
                // 600.
                return TimeUntilNextEnergy() + Mathf.CeilToInt((float)(energyRemaining - energyIncrement) / energyIncrement ) * EnergyRecoveryTime();
            }
        }

        public int Energy()
        {
            UpdateInfiniteEnergy();
            UpdateEnergyCheckpoint();
            
            return this.Data.UserInfo.energy;
        }

        public int AddToEnergy(int change, bool allowOverMax)
        {
            int currentEnergy = this.Energy();
            int maxEnergy = this.MaxEnergy();
            if(allowOverMax || maxEnergy == 0)
            {
                currentEnergy += change;
            }
            else
            {
                // Below the cap, gains are clamped to it; at or above it, gains are dropped and
                // only losses apply, e.g. energy 6 with cap 5: +1 leaves 6, -2 gives 4.
                if(currentEnergy < maxEnergy)
                {
                    currentEnergy = Mathf.Min(maxEnergy, currentEnergy + change);
                }
                else if(change < 0)
                {
                    currentEnergy = currentEnergy + change;
                }
            }
            // The stored value never goes below 0, but the unclamped value is returned, so a
            // caller can see a negative result.
            this.Data.UserInfo.energy = Mathf.Max(currentEnergy, 0);
            
            return currentEnergy;
        }

        public void ResetFullEnergy()
        {
            // Adding the cap with clamping fills energy to the cap from any lower amount; an
            // amount already above the cap stays as it is.
            this.AddToEnergy(this.MaxEnergy(), false);
        }

        public void StartInfiniteEnergy(int timeForInfiniteEnergy)
        {
            // While running, the extra time extends the existing duration from the original start
            // rather than restarting from now.
            if(isInfiniteEnergyActive)
            {
                AddInfiniteEnergyTime(timeForInfiniteEnergy);
            }
            else 
            {
                int now = (int)TimeUtils.Now;
                
                this.isInfiniteEnergyActive = true;
                Singleton<PuzzleUserInfo>.Instance.TimeForInfiniteEnergy = timeForInfiniteEnergy;
                Singleton<PuzzleUserInfo>.Instance.InfiniteEnergyLastCheckPoint = now;
                
                SendInfiniteEnergyChangeEventMessage(timeForInfiniteEnergy, now);
            }
        }
        public void AddInfiniteEnergyTime(int timeForInfiniteEnergy)
        {
            Singleton<PuzzleUserInfo>.Instance.TimeForInfiniteEnergy += timeForInfiniteEnergy;
            SendInfiniteEnergyChangeEventMessage(Singleton<PuzzleUserInfo>.Instance.TimeForInfiniteEnergy, Singleton<PuzzleUserInfo>.Instance.InfiniteEnergyLastCheckPoint);
        }

        public void SendInfiniteEnergyChangeEventMessage(int timeForInfiniteEnergy, int infiniteEnergyLastCheckPoint)
        {
            var message = new Belsavel.Core.ChangeEvents.InfiniteEnergyChangeEventMessage();
            message.infiniteEnergyLastCheckPoint = infiniteEnergyLastCheckPoint;
            message.timeForInfiniteEnergy = timeForInfiniteEnergy;
            message.QueueEvent();
        }
        
        //Should NOT send IE change event message
        public void RecoverInfiniteEnergy()
        {
            this.isInfiniteEnergyActive = true;
        }

        public void StopInfiniteEnergy()
        {
            // Zeroing the stored times and the flag before ResetFullEnergy matters: that call
            // reaches UpdateInfiniteEnergy again through Energy(), which would otherwise find the
            // mode expired and call back here without end.
            Singleton<PuzzleUserInfo>.Instance.TimeForInfiniteEnergy = 0;
            Singleton<PuzzleUserInfo>.Instance.InfiniteEnergyLastCheckPoint = 0;
            this.isInfiniteEnergyActive = false;
            this.ResetFullEnergy();
            
            SendInfiniteEnergyChangeEventMessage(0, 0);
        }

        private void UpdateInfiniteEnergy()
        {
            int currentInfiniteEnergyTime = Singleton<PuzzleUserInfo>.Instance.TimeForInfiniteEnergy + Singleton<PuzzleUserInfo>.Instance.InfiniteEnergyLastCheckPoint;
            if(this.isInfiniteEnergyActive)
            {
                if(currentInfiniteEnergyTime <= (int)TimeUtils.Now)
                {
                    StopInfiniteEnergy();
                }
            }
            else
            {
                // Stored data says the mode is still running while the flag is false, so only the
                // flag is restored.
                if(currentInfiniteEnergyTime > (int)TimeUtils.Now)
                {
                    RecoverInfiniteEnergy();
                }
                else if(Singleton<PuzzleUserInfo>.Instance.TimeForInfiniteEnergy > 0)
                {
                    StopInfiniteEnergy();
                }
            }
        }

        private void UpdateEnergyCheckpoint()
        {
            var currentTime = (int)TimeUtils.Now;
            int energyChange = EnergyIncrement();
            int energyInterval = EnergyRecoveryTime();
            int maxEnergy = this.MaxEnergy();
            int currentEnergy = this.Data.UserInfo.energy;
            
            TimeUtils.Checkpoint currentEnergyCheckpoint = new TimeUtils.Checkpoint();
            currentEnergyCheckpoint.checkpointTime = this.Data.UserInfo.energyLastCheckpoint;
            currentEnergyCheckpoint.value = currentEnergy;
                       
            TimeUtils.Checkpoint calculatedCheckpoint = TimeUtils.CalculateNewCheckpoint(currentEnergyCheckpoint, energyInterval, energyChange, maxEnergy, currentTime);
            if(maxEnergy > 0)
            {
                calculatedCheckpoint.value = Mathf.Min(calculatedCheckpoint.value, maxEnergy);
            }
            // The checkpoint time is always saved, but energy is overwritten only when it was
            // below the cap or there is no cap, so energy raised above the cap by AddToEnergy is
            // not pulled back down.
            this.Data.UserInfo.energyLastCheckpoint = calculatedCheckpoint.checkpointTime;
            if(currentEnergy < maxEnergy || maxEnergy == 0)
            {         
                this.Data.UserInfo.energy = calculatedCheckpoint.value;
            }
        }
        

        private int EnergyRecoveryTime()
        {
            if(dataSource == null)
            {
                return 0;
            }
            
            return dataSource.EnergyRecoveryTime();
        }

        private int EnergyIncrement()
        {
            if(dataSource == null)
            {
                return 0;
            }
            return dataSource.EnergyIncrement();
        }
    }
}
