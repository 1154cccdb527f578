/*
 * A pending purchase: product id, store transaction id and the API request to send again.
 */
using Belsavel.Core.API;

namespace Belsavel.Shop
{
    public interface ICachedTransaction
    {
        string ProductId { get; }
        string TransactionId { get; }
        IAPIRequest APIRequest { get; }
    }
}
