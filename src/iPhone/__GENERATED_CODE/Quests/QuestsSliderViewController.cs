/*
 * Supplies the quest slider's collection view with the quests currently in the VisibleQuestList
 * singleton. Present loads the "QuestsSlider" prefab under a parent object, configures
 * QuestsSliderView with this controller and then subscribes to quest start, quest complete and
 * game context events. Each of those events configures the whole slider again. Cleanup is the only
 * way to unsubscribe, so owners must call it when the slider goes away. The collection view asks
 * this controller for the element count, prefab names and sizes, and calls OnSetupElement and
 * OnCleanupElement for each cell.
 */
using System;
using Belsavel.UI;
using UnityEngine;
using Belsavel.Core;
using Belsavel.Quests;
using Belsavel.Core.GameContext;
using Belsavel.Game.UI;

namespace Belsavel.Game
{
    public class QuestsSliderViewController : ICollectionElementDataProvider<IQuest>, ICollectionElementCallbackSubscriber, ICollectionViewDataProvider
    {
        private QuestsSliderView _questsSlider;
        
        public QuestsSliderViewController()
        {}

        public static void Present(QuestsSliderViewController controller, GameObject parent)
        {
            controller.ShowView(parent);
        }

        private void ShowView(GameObject parent)
        {
            // The prefab loads through a callback, so _questsSlider stays null until it runs;
            // listeners are added only then, and events raised before that point are not handled.
            PrefabLoader.InstantiateOnObject(parent, "QuestsSlider", delegate(GameObject loadedObject) {
                _questsSlider = loadedObject.GetComponent <QuestsSliderView> ();
                _questsSlider.Configure(this);
                AddListeners();
            });
        }
        
        public void Cleanup() {
            RemoveListeners();
        }
        
        private void AddListeners() {
            QuestManager.OnQuestComplete += HandleQuestChange;
            QuestManager.OnQuestStarted += HandleQuestChange;
            GameContextController.OnGameContextUpdated += HandleOnGameContextUpdated;
        }
        
        private void RemoveListeners() {
            QuestManager.OnQuestComplete -= HandleQuestChange;
            QuestManager.OnQuestStarted -= HandleQuestChange;
            GameContextController.OnGameContextUpdated -= HandleOnGameContextUpdated;
        }

        private void HandleQuestChange(IQuest quest)
        {
            // A single quest change rebuilds the slider from the current list rather than updating
            // one cell.
            _questsSlider.Configure(this);
        }

        private void HandleOnGameContextUpdated(System.Collections.Generic.Dictionary<string, object> updatedKeys)
        {
            _questsSlider.Configure(this);
        }
        
        #region TableViewDelegate
        
        public int GetElementsCount()
        {
            // This count and GetElementData both read the singleton list on every call; nothing is
            // cached here.
            return Singleton<VisibleQuestList>.Instance.QuestList.Count;
        }

        public string GetElementName(int index)
        {
            var cellViewName = "QuestsItemView";

            IQuest Quest = GetElementData(index);
            
            // Cross-promo quests use a different cell prefab; an index past the end gives null
            // data and falls back to "QuestsItemView".
            if (Quest != null && Quest.IsCrossPromoQuest) {
                cellViewName = "QuestsCrossPromoItemView";
            }
            
            return cellViewName;
        }

        public string GetStandinName(int index)
        {
            return "----------";
        }

        public Size GetElementSize(int index)
        {
            // Every element uses the slider layout's cell size for both its preferred and minimum
            // size, whatever its index.
            return new Size(_questsSlider.Layout.cellSize.x, _questsSlider.Layout.cellSize.y);
        }
        
        public Size GetElementMinSize(int index)
        {
            return new Size(_questsSlider.Layout.cellSize.x, _questsSlider.Layout.cellSize.y);
        }

        public int GetElementFlexibleWidth(int index)
        {
            // Flexible width and height are 0 for every element.
            return 0;
        }

        public int GetElementFlexibleHeight(int index)
        {
            return 0;
        }

        public void OnSetupElement(ICollectionViewElement element)
        {
            // Cast the element to the expected type; return silently if the cast fails.
            QuestCellView cell = element as QuestCellView;
            
            // Elements that are not QuestCellView are left unconfigured.
            if (cell == null) {
                return;
            }

            // The concrete Quest type is needed for GetData, FavorPoints and GetTasksWithType; an
            // IQuest of any other type makes the cast return null, and the cell is skipped.
            Quest quest = GetElementData(cell.Index) as Quest;
            
            if (quest == null) {
                return;
            }

            QuestMessage questData = quest.GetData();
            
            // Get the first quest task and criteria
            string criteriaName = string.Empty;
            
            // The level id label is the name of the first criterion of the first task; a missing
            // task, task data, criteria list or criterion leaves it as an empty string.
            IQuestTask task = quest.Tasks.GetFirst();
            if (task != null) {
                QuestTaskMessage taskData = task.GetData();
                
                if (taskData != null && taskData.criteria != null) {
                    QuestCriterionMessage criteria = taskData.criteria.GetFirst();
                    
                    if (criteria != null) {
                        criteriaName = criteria.name;
                    }
                }
            }
            
            string rewardText = string.Empty;
            
            // Zero or negative favor points leave the reward text empty; for example, 25 points is
            // shown as "25".
            if (quest.FavorPoints > 0) {
                rewardText = quest.FavorPoints.ToString();
            }
            
            bool hasInstallBinaryTask = quest.GetTasksWithType(QuestTaskType.QuestTaskInstallBinary).Count > 0 ? true : false;
            // A retention quest is a cross-promo quest with no install-binary task. For example, a
            // cross-promo quest with one install-binary task is not a retention quest and gets no
            // icon URL.
            bool isRetentionQuest = quest.IsCrossPromoQuest && !hasInstallBinaryTask;
            
            string crossPromoIconURL = null;
            
            if (isRetentionQuest) {
                // Only retention quests get a thumbnail URL, built from the quest's icon file
                // name; for all other quests the URL stays null.
                crossPromoIconURL = LegacyImageUtils.CrossPromoQuestThumbnailImageUrlWithFileName(questData.icon);
            }
            
            cell.Configure(new QuestCellViewConfig {
                isRetentionQuest = isRetentionQuest,
                controller = this,
                quest = quest,
                questLevelId = criteriaName,
                rewardQuantity = rewardText,
                questDescription = questData.title,
                crossPromoIconURL = crossPromoIconURL
            });
        }
        
        public void OnCleanupElement(ICollectionViewElement element)
        {           
            QuestCellView cell = element as QuestCellView;
            if (cell != null) {
                // Only QuestCellView elements are reset; other element types are left as they are.
                cell.Reset();
            }
        }
        
        #endregion
        
        public IQuest GetElementData(int index)
        {
            // An index at or beyond the count returns null; for example, with 3 visible quests,
            // index 3 returns null while indexes 0 to 2 return quests.
            if (Singleton<VisibleQuestList>.Instance.QuestList.Count <= index) {
                return null;
            }
                
            return Singleton<VisibleQuestList>.Instance.QuestList[index];
        }
        
        public void QuestCellSelected(int levelId)
        {
            // Selecting a cell only logs its level id.
            Debug.Log("QuestCell ID: " + levelId);
        }
        
        public void TriggerCrossPromoAction(IQuest quest)
        {
            IQuestTask task = quest.Tasks.GetFirst();
            QuestTaskMessage taskData = task.GetData();
            
            // The first task's action has "goToUrl:" removed and the rest is opened as a link; for
            // example, "goToUrl:X" opens X.
            string strippedURL = taskData.action;
            strippedURL = strippedURL.RemoveSubstring("goToUrl:");
            Application.OpenURL(strippedURL);
        }
    }
}
