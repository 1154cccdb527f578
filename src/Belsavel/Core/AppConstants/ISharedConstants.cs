/*
 * Gives read access to the shared constants message.
 */
namespace Belsavel.Core.AppConstants
{
    public interface ISharedConstants
    {
        SharedConstantsMessage SharedConstants { get; }
    }
}
