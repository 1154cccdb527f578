/*
 * Records in the Data model, per schedule key and threshold id, which items the user has been
 * granted and how many. It also answers whether all of a threshold's required items have been
 * granted. _grantedThresholdMap caches that answer per schedule and threshold.
 * HasThresholdBeenGranted fills the cache by comparing stored quantities with the threshold in
 * ItemGrantSchedules, while AddItemGrant marks a threshold true directly. The cache is replaced
 * whenever a game context update carries USER_SCHEDULED_ITEM_GRANT_GAME_CONTEXT_MODEL_KEY, so
 * later answers are recomputed.
 */
using System.Collections.Generic;
using Belsavel.Core;
using Belsavel.Core.GameContext;
using ProtoBuf;
using Belsavel.Core.Protobuf;


namespace Belsavel.Items
{
	public class UserScheduledItemGrantList : GameContextModel<UserScheduledItemGrantsMessage, UserScheduledItemGrantList>
	{
		public const string USER_SCHEDULED_ITEM_GRANT_GAME_CONTEXT_MODEL_KEY = "UserScheduledItemGrant";
		
		Dictionary<string, Dictionary<int, bool>> _grantedThresholdMap = new Dictionary<string, Dictionary<int, bool>>();
		/// <summary>
		/// A shared buffer returned by GetGrantedItemsForScheduleAtThreshold. Each call clears and
		/// refills it, so a caller that keeps the result must copy it.
		/// </summary>
		Dictionary<int, int> _cachedGratedItemQuantities = new Dictionary<int, int>();


		public UserScheduledItemGrantList(): base()
		{

		}

		/// <summary>
		/// Returns an empty dictionary when the schedule key, the threshold, or its quantity list
		/// is missing.
		/// </summary>
		public Dictionary<int, int> GetGrantedItemsForScheduleAtThreshold(string scheduleKey, int thresholdId)
		{
			_cachedGratedItemQuantities.Clear();
			UserScheduledItemGrantsPerScheduleMessage grantsForSchedule = null;
			Data.data.TryGetValue(scheduleKey, out grantsForSchedule);

			if (grantsForSchedule != null)
			{
				UserScheduledItemGrantPerThresholdMessage grantsAtThreshold = null;
				grantsForSchedule.data.TryGetValue(thresholdId, out grantsAtThreshold);
				if (grantsAtThreshold != null && grantsAtThreshold.itemQuantities != null && grantsAtThreshold.itemQuantities.Count > 0)
				{
					for (int i = 0; i < grantsAtThreshold.itemQuantities.Count; ++i)
					{
						var pair = grantsAtThreshold.itemQuantities[i];
						// A later entry for the same item id overwrites an earlier one rather than
						// being summed with it.
						_cachedGratedItemQuantities[pair.itemId] = pair.quantity;
					}
				}
			}

			return _cachedGratedItemQuantities;
		}

		public void AddItemGrant(string scheduleKey, int thresholdId, int itemId, int quantity)
		{
			if (!_grantedThresholdMap.ContainsKey(scheduleKey))
			{
				_grantedThresholdMap[scheduleKey] = new Dictionary<int, bool>();
			}

			// The threshold is marked granted before the quantities are stored, and without
			// checking them against the schedule.
			_grantedThresholdMap[scheduleKey][thresholdId] = true;

			UserScheduledItemGrantsPerScheduleMessage grantsForSchedule = null;
			if (!Data.data.TryGetValue(scheduleKey, out grantsForSchedule))
			{
				grantsForSchedule = new UserScheduledItemGrantsPerScheduleMessage();
				// Missing schedule and threshold containers are created on demand, so the first
				// grant for a new key works.
				Data.data.Add(scheduleKey, grantsForSchedule);
			}


			UserScheduledItemGrantPerThresholdMessage grantsAtThreshold = null;
			if (!grantsForSchedule.data.TryGetValue(thresholdId, out grantsAtThreshold))
			{
				grantsAtThreshold = new UserScheduledItemGrantPerThresholdMessage();
				grantsAtThreshold.itemQuantities = new List<ItemQuantityMessage>();
				grantsForSchedule.data.Add(thresholdId, grantsAtThreshold);
			}

			// When an entry with this item id already exists, its quantity is increased and the
			// method returns without appending a new entry.
			for (int i = 0; i < grantsAtThreshold.itemQuantities.Count; ++i)
			{
				var pair = grantsAtThreshold.itemQuantities[i];
				if (pair.itemId == itemId)
				{
					pair.quantity += quantity;
					return;
				}
			}

			grantsAtThreshold.itemQuantities.Add(new ItemQuantityMessage(itemId, quantity));
		}

		public bool HasThresholdBeenGranted(string scheduleKey, int thresholdId)
		{
			if (!_grantedThresholdMap.ContainsKey(scheduleKey))
			{
				_grantedThresholdMap[scheduleKey] = new Dictionary<int, bool>();
			}

			if (!_grantedThresholdMap[scheduleKey].ContainsKey(thresholdId))
			{
				Dictionary<int, int> itemIdToQuantityGratedMap = GetGrantedItemsForScheduleAtThreshold(scheduleKey, thresholdId);

				ItemGrantScheduleMessage schedule = Singleton<ItemGrantSchedules>.Instance.GetScheduleForKey(scheduleKey);
				ItemGrantsAtThresholdMessage currentThreshold = null;
				schedule.data.TryGetValue(thresholdId, out currentThreshold);

				// The answer starts as true. Any required item with a positive id whose granted
				// quantity is missing or lower turns it false. For example, a requirement of 3 of
				// item 4 with 2 granted gives false. Thresholds absent from the schedule therefore
				// count as granted.
				_grantedThresholdMap[scheduleKey][thresholdId] = true;

				if (currentThreshold != null)
				{					
					List<ItemQuantityMessage> itemsRequired = currentThreshold.itemsToGrant;
					for (int i = 0; i < itemsRequired.Count; ++i)
					{
						ItemQuantityMessage itemToGrant = itemsRequired[i];
						// Entries with an item id of 0 or less are ignored by the check.
						if (itemToGrant.itemId > 0)
						{
							if (!itemIdToQuantityGratedMap.ContainsKey(itemToGrant.itemId) || itemIdToQuantityGratedMap[itemToGrant.itemId] < itemToGrant.quantity)
							{
								_grantedThresholdMap[scheduleKey][thresholdId] = false;
								break;
							}
						}
					}
				}
			}

			return _grantedThresholdMap[scheduleKey][thresholdId];
		}
	
		void Awake()
		{	
			GameContextController.OnGameContextUpdated += HandleOnGameContextUpdated;
		}

		protected override void OnDestroy()
		{
			GameContextController.OnGameContextUpdated -= HandleOnGameContextUpdated;
		}

		protected void HandleOnGameContextUpdated(Dictionary<string, object> updatedKeys)
		{
			if (updatedKeys.ContainsKey(USER_SCHEDULED_ITEM_GRANT_GAME_CONTEXT_MODEL_KEY))
			{
				RefreshUserScheduledItemGrants();
			}
		}

		/// <summary>
		/// Drops every cached answer, so the next HasThresholdBeenGranted call recomputes from
		/// Data.
		/// </summary>
		protected virtual void RefreshUserScheduledItemGrants()
		{
			_grantedThresholdMap = new Dictionary<string, Dictionary<int, bool>>();
		}

	}
}
