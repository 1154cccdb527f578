/*
 * Keeps a persistent list of purchase transactions whose server request has not yet succeeded, and
 * resends them on demand. The list loads lazily from a protobuf file under the persistent data
 * path on first access and is rewritten in full after each change. RestoreCachedTransaction sends
 * a cached request through StormAPI with this object as observer. The success and error callbacks
 * match the request back to its transaction and drop it from the cache; on error, a connection
 * error keeps it. They raise TransactionRestored or TransactionRestoreFailed only for transactions
 * a restore started.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Belsavel.Core.API;
using Belsavel.Core.Protobuf;

namespace Belsavel.Shop
{
    public class CachedTransactionManager : Singleton<CachedTransactionManager>, IAPIRequestObserver
    {
        public delegate void TransactionRestoredDelegate(string productId, string transactionId);

        /// <summary>
        /// Raised with the product and transaction id when a restore started by
        /// RestoreCachedTransaction succeeds; the empty default delegate lets it be invoked with no
        /// subscribers.
        /// </summary>
        public static event TransactionRestoredDelegate TransactionRestored = delegate {};
        /// <summary>
        /// Raised when such a restore fails, whether or not the transaction stays cached.
        /// </summary>
        public static event Action TransactionRestoreFailed = delegate {};

        private const string kCacheFileName = "CachedTransactions";

        /// <summary>
        /// Null until first read through Transactions, which loads it from disk.
        /// </summary>
        private List<ICachedTransaction> _transactions;
        /// <summary>
        /// Transactions sent by RestoreCachedTransaction; only these raise the restore events when
        /// their request completes. Membership is by reference.
        /// </summary>
        private List<ICachedTransaction> _restoringTransactions = new List<ICachedTransaction>();
        private ProtobufCache<CachedTransactionListMessage> _cache;

        void Awake()
        {
            dontDestroyOnLoad = true;
        }

        /// <summary>
        /// Null is ignored; otherwise the transaction is appended, duplicates included, and the
        /// whole list is saved at once.
        /// </summary>
        public void AddCachedTransaction(ICachedTransaction transaction)
        {
            if (transaction == null)
            {
                return;
            }

            Transactions.Add(transaction);
            SaveTransactions();
        }

        /// <summary>
        /// Uses the first cached transaction for the product. Returns false if there is none or it
        /// has no request, and true once the request is handed to StormAPI. Calling again while one
        /// is pending sends the request again but lists it only once.
        /// </summary>
        public bool RestoreCachedTransaction(string productId)
        {
            ICachedTransaction transaction = Transactions.Find(t => t.ProductId == productId);
            if (transaction == null || transaction.APIRequest == null)
            {
                return false;
            }

            if (!_restoringTransactions.Contains(transaction))
            {
                _restoringTransactions.Add(transaction);
            }
            Singleton<StormAPI>.Instance.PerformRequest(transaction.APIRequest, this);
            return true;
        }

        public bool HasCachedTransaction(string productId)
        {
            return Transactions.Exists(t => t.ProductId == productId);
        }

        /// <summary>
        /// Any request that matches no cached transaction is ignored.
        /// </summary>
        public void OnAPIRequestSuccess(IAPIRequest request, ResponseMessage response)
        {
            ICachedTransaction transaction = TransactionForRequest(request);
            if (transaction == null)
            {
                return;
            }

            // Removed and saved before the event is raised, so handlers already see the cache
            // without it.
            Transactions.Remove(transaction);
            SaveTransactions();

            if (_restoringTransactions.Remove(transaction))
            {
                TransactionRestored(transaction.ProductId, transaction.TransactionId);
            }
        }

        public void OnAPIRequestError(IAPIRequest request, ResponseMessage response)
        {
            ICachedTransaction transaction = TransactionForRequest(request);
            if (transaction == null)
            {
                return;
            }

            // Connection errors keep the transaction cached so it can be sent again; any other
            // error, or a null response, discards it.
            if (response == null || !response.IsConnectionError)
            {
                Transactions.Remove(transaction);
                SaveTransactions();
            }

            if (_restoringTransactions.Remove(transaction))
            {
                TransactionRestoreFailed();
            }
        }

        /// <summary>
        /// Only GooglePlayTransactionMessage requests can match. A cached one matches when both id
        /// and data are equal, a comparison by value rather than by reference.
        /// </summary>
        private ICachedTransaction TransactionForRequest(IAPIRequest request)
        {
            GooglePlayTransactionMessage message = request as GooglePlayTransactionMessage;
            if (message == null)
            {
                return null;
            }

            return Transactions.Find(t => {
                GooglePlayTransactionMessage cached = t.APIRequest as GooglePlayTransactionMessage;
                return cached != null && cached.id == message.id && cached.data == message.data;
            });
        }

        /// <summary>
        /// Loads on first access and keeps the list afterwards, since LoadTransactions never
        /// returns null; every public method goes through it.
        /// </summary>
        private List<ICachedTransaction> Transactions
        {
            get
            {
                if (_transactions == null)
                {
                    _transactions = LoadTransactions();
                }
                return _transactions;
            }
        }

        private ProtobufCache<CachedTransactionListMessage> Cache
        {
            get
            {
                if (_cache == null)
                {
                    // The file sits directly under Application.persistentDataPath with the name
                    // CachedTransactions.
                    _cache = new ProtobufCache<CachedTransactionListMessage>(Application.persistentDataPath + "/" + kCacheFileName);
                }
                return _cache;
            }
        }

        /// <summary>
        /// Returns an empty list when no file exists or reading throws ProtobufCacheException; the
        /// failure is logged, and other exception types propagate.
        /// </summary>
        private List<ICachedTransaction> LoadTransactions()
        {
            List<ICachedTransaction> transactions = new List<ICachedTransaction>();
            if (!Cache.CacheExists())
            {
                return transactions;
            }

            try
            {
                CachedTransactionListMessage list = Cache.ReadFromCache();
                if (list != null && list.transactions != null)
                {
                    foreach (CachedTransactionMessage message in list.transactions)
                    {
                        transactions.Add(CachedTransactionFactory.MakeCachedTransaction(message));
                    }
                }
            }
            catch (ProtobufCacheException e)
            {
                Debug.LogWarning("CachedTransactionManager: could not read cached transactions: " + e.Message);
            }
            return transactions;
        }

        /// <summary>
        /// Rewrites the full list each time. A failed write is only logged and the in-memory list
        /// is kept, so memory and disk can differ until the next successful save.
        /// </summary>
        private void SaveTransactions()
        {
            CachedTransactionListMessage list = new CachedTransactionListMessage();
            foreach (ICachedTransaction transaction in Transactions)
            {
                list.transactions.Add(CachedTransactionFactory.MakeCachedTransactionMessage(transaction));
            }

            try
            {
                Cache.WriteToCache(list);
            }
            catch (ProtobufCacheException e)
            {
                Debug.LogWarning("CachedTransactionManager: could not write cached transactions: " + e.Message);
            }
        }
    }
}
