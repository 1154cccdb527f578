/*
 * Converts between Google Play purchases, in-memory cached transactions and their protobuf form. A
 * purchase becomes a transaction whose API request is a GooglePlayTransactionMessage built from
 * that purchase. MakeCachedTransactionMessage and the message overload of MakeCachedTransaction
 * form a round trip for storage. On the way out the request is wrapped in a
 * SelfDescribingProtobufMessage, and on the way back it is unwrapped with GetContainedMessage.
 */
using Belsavel.Core;
using Belsavel.Core.API;
using Belsavel.Core.Protobuf;

namespace Belsavel.Shop
{
    public static class CachedTransactionFactory
    {
        public static ICachedTransaction MakeCachedTransaction(GooglePurchase googlePurchase)
        {
            // The order id serves as the transaction id, and the whole purchase is wrapped as the
            // request that a later restore sends.
            return new CachedTransaction(googlePurchase.productId, googlePurchase.orderId, new GooglePlayTransactionMessage(googlePurchase));
        }

        public static ICachedTransaction MakeCachedTransaction(CachedTransactionMessage message)
        {
            IAPIRequest request = null;
            // A stored message without a request, or one whose contained message isn't an
            // IAPIRequest, yields a transaction with a null APIRequest, which
            // RestoreCachedTransaction refuses to send.
            if (message.apiRequestMessage != null)
            {
                request = message.apiRequestMessage.GetContainedMessage() as IAPIRequest;
            }
            return new CachedTransaction(message.productId, message.transactionId, request);
        }

        public static CachedTransactionMessage MakeCachedTransactionMessage(ICachedTransaction transaction)
        {
            CachedTransactionMessage message = new CachedTransactionMessage();
            message.productId = transaction.ProductId;
            message.transactionId = transaction.TransactionId;
            // The `as` cast gives null for a request that doesn't implement
            // ISerializableByteArray, and that null is what the wrapper receives.
            message.apiRequestMessage = new SelfDescribingProtobufMessage(transaction.APIRequest as ISerializableByteArray);
            return message;
        }

        /// <summary>
        /// Holds the three values, read-only outside its constructor; being private, it can only be
        /// created through this factory.
        /// </summary>
        private class CachedTransaction : ICachedTransaction
        {
            public CachedTransaction(string productId, string transactionId, IAPIRequest request)
            {
                ProductId = productId;
                TransactionId = transactionId;
                APIRequest = request;
            }

            public string ProductId { get; private set; }
            public string TransactionId { get; private set; }
            public IAPIRequest APIRequest { get; private set; }
        }
    }
}
