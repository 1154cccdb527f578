/*
 * Quest categories by number; NormalQuest is zero, so it is the default of any unset QuestType
 * value.
 */
namespace Belsavel.Quests
{
    public enum QuestType
    {
        NormalQuest = 0,
        FeaturedQuest,
        RecurringQuest,
        GuidedQuest,
        TutorialQuest,
        AutoStartHideQuest,
        AutoStartShowQuest,
        AutoStartTutorialQuest,
        AutoStartGuidedQuest,
        GoalQuest,
        CrossPromo
    }
}
