namespace Belsavel.Market
{
    public interface ICategorySlotMessage
    {
    }
}
