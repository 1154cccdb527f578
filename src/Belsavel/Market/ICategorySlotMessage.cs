/*
 * Gives access to an underlying CategorySlotMessage through a shared property.
 */
namespace Belsavel.Market
{
    public interface ICategorySlotMessage
    {
        CategorySlotMessage BaseCategorySlot { get; }
    }
}
