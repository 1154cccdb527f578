/*
 * Holds the news payload from the game context: received requests and received gifts. The
 * accessors create an empty list when the payload has none, so callers and the remove methods get
 * a list rather than null. The remove methods delete the first entry with a matching id and report
 * whether anything was removed. lastUpdatedTime records Time.time whenever a context update
 * includes the News key.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Belsavel.Core.GameContext
{
    public class News : GameContextModel<NewsMessage, News>
    {
        /// <summary>
        /// Seconds since startup at the latest News update; it stays 0 until one arrives.
        /// </summary>
        public float lastUpdatedTime = 0;

        public List<ReceivedRequestMessage> ReceivedRequests()
        {
            if (Data.receivedRequests == null)
            {
                Data.receivedRequests = new List<ReceivedRequestMessage>();
            }
           
            return Data.receivedRequests;
        }

        public List<GiftMessage> ReceivedGifts()
        {
            if (Data.receivedGifts == null)
            {
                Data.receivedGifts = new List<GiftMessage>();
            }
           
            return Data.receivedGifts;
        }

        public bool RemoveGiftById(string giftId)
        {
            if (Data.receivedGifts == null)
            {
                Data.receivedGifts = new List<GiftMessage>();
            }
            
            GiftMessage removeGift = null;
            foreach (GiftMessage gift in Data.receivedGifts)
            {
                if (gift.giftId == giftId)
                {
                    removeGift = gift;
                    break;
                }
            }

            // Returns false when no gift has the id. Only the first match is removed, so
            // duplicates need repeated calls.
            return removeGift != null && Data.receivedGifts.Remove(removeGift);
        }

        public bool RemoveRequestById(string requestId)
        {
            if (Data.receivedRequests == null)
            {
                Data.receivedRequests = new List<ReceivedRequestMessage>();
            }
            
            ReceivedRequestMessage removeRequest = null;
            foreach (ReceivedRequestMessage request in Data.receivedRequests)
            {
                if (request.requestId == requestId)
                {
                    removeRequest = request;
                    break;
                }
            }

            // Remove is only called when a match was found; with no match the method returns
            // false.
            return removeRequest != null && Data.receivedRequests.Remove(removeRequest);
        }

        private void Awake()
        {
            GameContextController.OnGameContextUpdated += HandleGameContextUpdated;
        }
        
        protected override void OnDestroy()
        {
            GameContextController.OnGameContextUpdated -= HandleGameContextUpdated;
        }

        public void HandleGameContextUpdated(Dictionary<string, object> gameContextData)
        {
            if (gameContextData.ContainsKey("News"))
            {
                lastUpdatedTime = Time.time;
            }
        }
    }
}
