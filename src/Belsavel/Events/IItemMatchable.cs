/*
 * Exposes an integer item id for matching.
 */
namespace Belsavel.Events
{
    public interface IItemMatchable
    {
        int ItemId { get; }
    }
}
