/*
 * Handles goToUrl actions by opening a URL rebuilt from the two pieces that the manager's split on
 * ':' separated.
 */
using UnityEngine;

namespace Belsavel.QuestActions
{
    public class GoToURLQuestAction : IQuestAction
    {
        private const int INDEX_OF_HTTP = 1;
        private const int INDEX_OF_URL  = 2;

        #region QuestAction Members
        public GoToURLQuestAction()
        { }

        public bool Perform(string[] commandComponents)
        {
            if (commandComponents.Length <= INDEX_OF_URL)
            {
                return false;
            }

            // Rejoins the two pieces after the command; for example, [goToUrl, a, b] becomes a:b,
            // and any further colon-separated parts are dropped.
            string url = commandComponents[INDEX_OF_HTTP] + ":" + commandComponents[INDEX_OF_URL];
            UnityEngine.Application.OpenURL(url);

            return true;
        }

        public string GetCommand()
        {
            return "goToUrl";
        }
        #endregion

        public QuestActionPriority GetPriority()
        {
            return QuestActionPriority.Shared;
        }
    }
}
