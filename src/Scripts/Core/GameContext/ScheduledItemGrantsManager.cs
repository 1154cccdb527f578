/*
 * Base for singletons that grant items when a user reaches thresholds in item grant schedules.
 * Whenever the game context reports a change to "ItemGrantSchedules" or "UserScheduledItemGrant",
 * it walks every schedule, asks the subclass which thresholds apply, and grants only the quantity
 * not yet recorded for each item. Each successful grant is stored on the board, recorded in
 * UserScheduledItemGrantList and queued as a change event. The per-item totals for one schedule
 * are then raised through OnItemsGranted.
 */
using System;
using System.Collections.Generic;
using Belsavel.CellBoard;
using Belsavel.Core;
using Belsavel.Core.ChangeEvents;
using Belsavel.Core.GameContext;
using Belsavel.Items.ChangeEvents;
using UnityEngine;

namespace Belsavel.Items
{
	public abstract class ScheduledItemGrantsManager<S> : Singleton<S> where S : MonoBehaviour
	{
		public delegate void ItemGrantedCallback(Dictionary<int, int> grantedItems);
		/// <summary>
		/// Starts with an empty handler, so it can be raised without a null check; the dictionary
		/// maps each item id to the quantity granted in one schedule pass.
		/// </summary>
		public static event ItemGrantedCallback OnItemsGranted = (grantedItems) => {};
	
		protected ScheduledItemGrantsManager() : base()
		{
		}

		#region unity lifecycle

		private void Awake()
		{
			// Subscription happens before the subclass hook runs; OnDestroy mirrors this by
			// calling HandleOnDestroy before unsubscribing.
			GameContextController.OnGameContextUpdated += HandleOnGameContextUpdated;

			HandleAwake();
		}

		protected override void OnDestroy()
		{
			HandleOnDestroy();

			GameContextController.OnGameContextUpdated -= HandleOnGameContextUpdated;

			base.OnDestroy();
		}

		protected virtual void HandleAwake() {}

		protected virtual void HandleOnDestroy() {}

		#endregion

		private void HandleOnGameContextUpdated(Dictionary<string, object> updatedKeys)
		{
			if (updatedKeys.ContainsKey("ItemGrantSchedules") || updatedKeys.ContainsKey("UserScheduledItemGrant"))
			{
				RecalculateItemsToGrant();
			}
		}

		/// <summary>
		/// The default returns null, which makes RecalculateItemsToGrantForSchedule return early;
		/// subclasses supply the threshold ids reached for the schedule.
		/// </summary>
		protected virtual List<int> GetRecalculatedThresholdsToGrantForSchedule(string scheduleKey)
		{
			return null;
		}

		protected virtual void SendGrantScheduledItemChangeEvent(string scheduleKey, int thresholdId, int itemId, int quantity)
		{
			var changeEvent = new GrantScheduledItemChangeEventMessage(scheduleKey, thresholdId, itemId, quantity);
			ChangeEventController.Instance.AddChangeEvent(changeEvent);
		}

		private void RecalculateItemsToGrant()
		{
			var schedules = ItemGrantSchedules.Instance.GetSchedules();
			foreach (var pair in schedules.data)
			{
				var scheduleKey = pair.Key;
				RecalculateItemsToGrantForSchedule(scheduleKey);
			}
		}

		protected void RecalculateItemsToGrantForSchedule(string scheduleKey)
		{
			var schedule = ItemGrantSchedules.Instance.GetScheduleForKey(scheduleKey);
			if (schedule == null)
			{
				return;
			}

			var recalculatedThresholds = GetRecalculatedThresholdsToGrantForSchedule(scheduleKey);
			if (recalculatedThresholds == null || recalculatedThresholds.Count == 0)
			{
				return;
			}

			// Grant the items if the threshold has been achieved.  It is the responsibility of
			// each new manager to know to only supply the relevant thresholds for their type of grant.
			var grantedItems = new Dictionary<int, int>();
			for (int i = 0; i < recalculatedThresholds.Count; ++i)
			{
				var thresholdId = recalculatedThresholds[i];

				var granted = UserScheduledItemGrantList.Instance.GetGrantedItemsForScheduleAtThreshold(scheduleKey, thresholdId);

				ItemGrantsAtThresholdMessage thresholdGrants = null;
				if (schedule.data.TryGetValue(thresholdId, out thresholdGrants) && thresholdGrants != null)
				{
					// Add correct quantity, accounting for how many items have already been granted for the threshold
					for (var j = 0; j < thresholdGrants.itemsToGrant.Count; ++j)
					{
						var item = thresholdGrants.itemsToGrant[j];
						var quantityToGrant = item.quantity;

						// Subtracts what is already recorded: with a quantity of 5 and 3 already
						// granted, 2 is granted; with 7 granted, Math.Max clamps the result to 0
						// and the item is skipped.
						if (granted.ContainsKey(item.itemId))
						{
							quantityToGrant = Math.Max(item.quantity - granted[item.itemId], 0);
						}

						if (quantityToGrant > 0)
						{
							ProcessGrantItemQuantityForScheduleAtThreshold(item.itemId, quantityToGrant, scheduleKey, thresholdId, ref grantedItems);
						}
					}
				}
			}

			if (grantedItems.Count > 0)
			{
				// Raised once per schedule rather than per threshold, and only when at least one
				// item was actually stored.
				OnItemsGranted(grantedItems);
			}
		}

		private void ProcessGrantItemQuantityForScheduleAtThreshold(int itemId, int quantity, string scheduleKey, int thresholdId, ref Dictionary<int, int> grantedItems)
		{
			// only record the grant if the items are actually added to the user's inventory.
			var wasAdded = BoardStorageManager.Instance.StoreBoardItem(itemId, quantity, false);
			if (wasAdded)
			{
				UserScheduledItemGrantList.Instance.AddItemGrant(scheduleKey, thresholdId, itemId, quantity);
				SendGrantScheduledItemChangeEvent(scheduleKey, thresholdId, itemId, quantity);

				// This dictionary is used to tell the agent to present grants to the user.
				if (!grantedItems.ContainsKey(itemId))
				{
					grantedItems.Add(itemId, quantity);
				}
				else
				{
					grantedItems[itemId] += quantity;
				}
			}
		}
	}
}
