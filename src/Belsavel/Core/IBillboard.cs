/*
 * Contract with a single UpdateBillboard call for refreshing billboard state on demand.
 */
namespace Belsavel.Core
{
    public interface IBillboard
    {
        void UpdateBillboard();
    }
}
