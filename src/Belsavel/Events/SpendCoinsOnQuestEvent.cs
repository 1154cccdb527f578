/*
 * Event recording coins spent on a quest task, identified by the fixed string "SpendCoinsOnQuest".
 */
namespace Belsavel.Events
{
    public class SpendCoinsOnQuestEvent : IEvent
    {
        public int coinsSpent;
        public int questId;
        public int taskIndex;

        public string GetEventIdentifier()
        {
            return "SpendCoinsOnQuest";
        }
    }
}
