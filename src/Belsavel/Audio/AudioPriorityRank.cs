/*
 * Holds one named audio priority constant, equal to ten.
 */
namespace Belsavel.Audio
{
    public static class AudioPriorityRank
    {
        public const int AudioPriorityRank10 = 10;
    }
}
