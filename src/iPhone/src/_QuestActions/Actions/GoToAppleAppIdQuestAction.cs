/*
 * Handles goToAppleAppId actions by opening a web address: the component after the command is
 * ignored, and the next one is prefixed with "http:" and opened.
 */
namespace Belsavel.QuestActions
{
    public class GoToAppleAppIdQuestAction : IQuestAction
    {
        private const int INDEX_OF_APPID_HTTP = 1;
        private const int INDEX_OF_URL        = 2;

        #region QuestAction Members
        public GoToAppleAppIdQuestAction()
        { }

        public bool Perform(string[] commandComponents)
        {
            // At least three components are needed, and any after the third are ignored.
            if (commandComponents.Length <= INDEX_OF_URL)
            {
                return false;
            }

            string url = "http:" + commandComponents[INDEX_OF_URL];
            UnityEngine.Application.OpenURL(url);
            return true;
        }

        public string GetCommand()
        {
            return "goToAppleAppId";
        }
        #endregion

        public QuestActionPriority GetPriority()
        {
            return QuestActionPriority.Shared;
        }
    }
}
