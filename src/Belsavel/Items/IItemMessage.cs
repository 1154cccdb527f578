/*
 * Contract for message types that expose their wrapped base ItemMessage.
 */
namespace Belsavel.Items
{
    public interface IItemMessage
    {
        ItemMessage BaseItem { get; }
    }
}
