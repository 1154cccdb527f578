/*
 * Handles highLightUpgradedItem actions the same way as highLightItem, except that the given id is
 * compared with each cell's base item id rather than its item id.
 */
using System;
using Belsavel.CellBoard;
using Belsavel.Core;
using Belsavel.Core.Initialization;
using Belsavel.Actions;

namespace Belsavel.QuestActions
{
    public class HighLightUpgradedItemQuestAction : IQuestAction
    {
        private const int INDEX_OF_ITEM_ID = 1;

        public HighLightUpgradedItemQuestAction()
        {
        }

        #region QuestAction Members
        public bool Perform(string[] commandComponents)
        {
            if (commandComponents.Length <= INDEX_OF_ITEM_ID)
            {
                return false;
            }

            // A non-numeric id makes Convert.ToInt32 throw out of Perform, since nothing here
            // catches it.
            int itemId = Convert.ToInt32(commandComponents[INDEX_OF_ITEM_ID]);
            Cell cell = Cell.GetCellWithBaseItemId(itemId);

            // Returning false when no cell matches lets QuestActionManager try the next action
            // registered for this command.
            if (cell == null)
            {
                return false;
            }

            GameActionHighlightTransform gameActionHighlightTransform = new GameActionHighlightTransform(cell.transform, true, QuestActionConstants.kActionBouncingArrowDuration);
            GameActionCenterCameraOnTransform gameActionCenterCameraOnTransform = new GameActionCenterCameraOnTransform(cell.transform);

            gameActionHighlightTransform.Execute();
            gameActionCenterCameraOnTransform.Execute();

            return true;
        }

        public string GetCommand()
        {
            return "highLightUpgradedItem";
        }
        #endregion

        public QuestActionPriority GetPriority()
        {
            return QuestActionPriority.Shared;
        }
    }
}
