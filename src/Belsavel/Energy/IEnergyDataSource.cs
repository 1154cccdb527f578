/*
 * Supplies the energy recovery time and the energy increment as integers.
 */
namespace Belsavel.Energy
{
    public interface IEnergyDataSource
    {
        int EnergyRecoveryTime();
        int EnergyIncrement();
    }
}
