using System;
using Belsavel.Core;
using Belsavel.Events;

namespace Belsavel.QuestActions
{
    /// <summary>
    /// Handles spendCash actions by turning the cash amount, quest id and task index in the action
    /// string into a SpendCoinsOnQuestEvent broadcast through EventManager. For example,
    /// spendCash:250:17:0 reports 250 coins spent on task 0 of quest 17.
    /// </summary>
    public class SpendCashQuestAction : IQuestAction
    {
        private const int INDEX_OF_CASH_SPENT   = 1;
        private const int INDEX_OF_QUEST_ID     = 2;
        private const int INDEX_OF_TASK_INDEX   = 3;

        private const int NUM_OF_COMPONENTS_IN_COMMAND = 4;

        public SpendCashQuestAction()
        {
        }

        #region QuestAction Members
        public bool Perform(string[] commandComponents)
        {
            // Fewer than four components fails, and any extra ones are ignored.
            if (commandComponents.Length < NUM_OF_COMPONENTS_IN_COMMAND)
            {
                return false;
            }

            int cashSpent;
            int questId;
            int taskIndex;

            // Parsing and broadcasting share one try block, so the event is sent only after all
            // three numbers parse, and a bad number or an exception from the broadcast both return
            // false.
            try
            {
                cashSpent   = Convert.ToInt32(commandComponents[INDEX_OF_CASH_SPENT]);
                questId     = Convert.ToInt32(commandComponents[INDEX_OF_QUEST_ID]);
                taskIndex   = Convert.ToInt32(commandComponents[INDEX_OF_TASK_INDEX]);

                SpendCoinsOnQuestEvent spendCashOnQuestEvent    = new SpendCoinsOnQuestEvent();
                spendCashOnQuestEvent.coinsSpent                = cashSpent;
                spendCashOnQuestEvent.questId                   = questId;
                spendCashOnQuestEvent.taskIndex                 = taskIndex;
                EventManager.BroadcastEvent(spendCashOnQuestEvent);
            }
            catch (Exception e)
            {
                return false;
            }

            return true;
        }

        public string GetCommand()
        {
            return "spendCash";
        }
        #endregion

        public QuestActionPriority GetPriority()
        {
            return QuestActionPriority.Shared;
        }
    }
}
