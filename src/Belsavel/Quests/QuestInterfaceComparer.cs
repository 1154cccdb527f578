/*
 * Orders quests for display: nulls after every quest, then by expiry, DisplayOrderFlag descending,
 * LastTouchedTime descending and Id ascending, each key used only when the earlier ones tie.
 */
using System.Collections.Generic;

namespace Belsavel.Quests
{
    public class QuestInterfaceComparer : IComparer<IQuest>
    {
        public int Compare(IQuest x, IQuest y)
        {
            return QuestInterfaceCompare(x, y);
        }

        public static int QuestInterfaceCompare(IQuest x, IQuest y)
        {
            // The same reference, or two nulls, compare equal.
            if (x == y)
            {
                return 0;
            }
            if (x == null)
            {
                return 1;
            }
            if (y == null)
            {
                return -1;
            }

            // expired quests go last, the others by their display flags, highest first
            int result = x.IsExpired.CompareTo(y.IsExpired);
            if (result == 0)
            {
                // Arguments are swapped here and below to sort descending: flag 3 comes before
                // flag 1.
                result = y.DisplayOrderFlag.CompareTo(x.DisplayOrderFlag);
            }
            if (result == 0)
            {
                result = y.LastTouchedTime.CompareTo(x.LastTouchedTime);
            }
            if (result == 0)
            {
                // Id breaks the remaining ties, so quests with distinct ids never compare equal.
                result = x.Id.CompareTo(y.Id);
            }
            return result;
        }
    }
}
