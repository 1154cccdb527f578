/*
 * Concrete slot list that reads every stored slot as an ICategorySlotMessage.
 */
namespace Belsavel.Market
{
    public class CategorySlotList : BaseCategorySlotList<ICategorySlotMessage, CategorySlotList>
    {
    }
}
