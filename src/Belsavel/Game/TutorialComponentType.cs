/*
 * Names the visual parts a tutorial step can show: arrow, dialog or spotlight.
 */
namespace Belsavel.Game
{
    public enum TutorialComponentType
    {
        Arrow,
        Dialog,
        Spotlight
    }
}
