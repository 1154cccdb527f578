/*
 * Creates an event task for a message with a non-empty event name, and otherwise returns null. The
 * task index is the message's position in the quest's task array, or -1 if it is not there.
 */
using System;
using Belsavel.Core.GameContext;

namespace Belsavel.Quests
{
    public static class QuestTaskFactory
    {
        public static IQuestTask MakeQuestTask(QuestTaskMessage message, IQuest quest)
        {
            if (message == null || string.IsNullOrEmpty(message.eventName))
            {
                return null;
            }

            int taskIndex = Array.IndexOf(quest.GetData().tasks, message);
            return new EventQuestTask(message, quest.Id, taskIndex);
        }
    }
}
