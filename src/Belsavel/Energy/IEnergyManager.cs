/*
 * Contract for reading and changing an energy amount that has a maximum, timing its refill, and
 * running timed infinite-energy periods.
 */
namespace Belsavel.Energy
{
    public interface IEnergyManager
    {
        int MaxEnergy();
        int Energy();
        int AddToEnergy(int change, bool allowOverMax);
        void ResetFullEnergy();
        int TimeUntilNextEnergy();
        int TimeUntilFullEnergy();
        bool IsInfiniteEnergyActive();
        int TimeUntilInfiniteEnergyStop();
        void StartInfiniteEnergy(int timeForInfiniteEnergy);
        void AddInfiniteEnergyTime(int timeForInfiniteEnergy);
        void StopInfiniteEnergy();
    }
}
