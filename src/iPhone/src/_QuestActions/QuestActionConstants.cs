/*
 * Shared quest-action constants: the ':' separator that splits action strings and the highlight
 * duration used by the highlight actions.
 */
namespace Belsavel.QuestActions
{
    public class QuestActionConstants
    {
        public const string kActionStringSeparator      = ":";
        public const string kActionFeatureName          = "Action";
        public const float  kActionBouncingArrowDuration= 10.0f;
    }
}
