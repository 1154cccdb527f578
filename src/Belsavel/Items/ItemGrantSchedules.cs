using Belsavel.Core;

namespace Belsavel.Items
{
	public class ItemGrantSchedules : GameContextModel<ItemGrantSchedulesMessage, ItemGrantSchedules>
	{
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
			ItemGrantScheduleMessage schedule = null;
			if (Data != null && scheduleKey != null)
			{
				Data.data.TryGetValue(scheduleKey, out schedule);
			}
			return schedule;
		}
	}
}
