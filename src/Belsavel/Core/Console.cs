/*
 * Sends the given message to Unity's console as a warning through Debug.LogWarning.
 */
using UnityEngine;

namespace Belsavel.Core
{
    public static class Console
    {
        public static void PrintWarning(string message)
        {
            Debug.LogWarning(message);
        }
    }
}
