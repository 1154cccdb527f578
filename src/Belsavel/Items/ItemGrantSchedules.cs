/*
 * Game-context model of item grant schedules whose lookups tolerate missing data. GetSchedules
 * falls back to a new empty message. GetScheduleForKey returns null when the data, its dictionary
 * or the key is missing.
 */
using UnityEngine;
using Belsavel.Core;


namespace Belsavel.Items
{
	public class ItemGrantSchedules : GameContextModel<ItemGrantSchedulesMessage, ItemGrantSchedules>
	{
		public ItemGrantSchedules() : base()
		{
		}

		public ItemGrantSchedulesMessage GetSchedules()
		{
			if (Data == null)
			{
				return new ItemGrantSchedulesMessage();
			}

			return Data;
		}

		public ItemGrantScheduleMessage GetScheduleForKey(string scheduleKey)
		{
			if (Data == null || Data.data == null)
			{
				return null;
			}

			ItemGrantScheduleMessage schedule = null;
			Data.data.TryGetValue(scheduleKey, out schedule);
			return schedule;
		}
	}
}
