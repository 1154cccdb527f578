/*
 * Holds the runtime form of one preload configuration: an array of prefab name and count entries
 * plus two timing values in milliseconds. Both levels are copied field by field from their
 * protobuf messages.
 */
using UnityEngine;

namespace Belsavel.Core.Initialization
{
[System.Serializable]
public class PrefabPreloadInfo
{
    public PreloadedPrefabEntry[] PreloadedPrefabEntries {get; private set;}

    public int AmortizeOverMiliseconds {get; private set;}

    public int DelayMiliseconds {get; private set;}

    public PrefabPreloadInfo()
    {
    }

    public PrefabPreloadInfo(PrefabPreloadInfoMessage message)
    {
        LoadFromMessage(message);
    }

    public void LoadFromMessage(PrefabPreloadInfoMessage message)
    {
        AmortizeOverMiliseconds = message.amortizeOverMiliseconds;
        DelayMiliseconds = message.delayMiliseconds;

        // A null entry array from the message becomes an empty array, so a loaded instance never
        // exposes null entries.
        if (message.preloadedPrefabEntries == null)
        {
            PreloadedPrefabEntries = new PreloadedPrefabEntry[0];
            return;
        }

        // Each message entry gets a fresh PreloadedPrefabEntry in the same order, e.g. messages
        // for names A and B give a two-element array A, B.
        int entriesCount = message.preloadedPrefabEntries.Length;
        PreloadedPrefabEntries = new PreloadedPrefabEntry[entriesCount];
        for (int i = 0; i < entriesCount; i ++)
        {
            PreloadedPrefabEntryMessage entryMessage = message.preloadedPrefabEntries[i];
            PreloadedPrefabEntries[i] = new PreloadedPrefabEntry(entryMessage);
        }
    }
}

[System.Serializable]
public class PreloadedPrefabEntry
{
    public string name;
    public int preloadedAmount;

    public PreloadedPrefabEntry()
    {
    }

    public PreloadedPrefabEntry(PreloadedPrefabEntryMessage message)
    {
        LoadFromMessage(message);
    }

    public void LoadFromMessage(PreloadedPrefabEntryMessage message)
    {
        name = message.prefabName;
        preloadedAmount = message.preloadedAmount;
    }
}

}
